using UnityEngine;
using ColossalFramework.Globalization;


/// <summary>
/// A citizen colony game dweller AI which plugs in for a custom AI.
/// </summary>
public class ServicePersonAI : HumanAI
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ServicePersonAI"/> class.
    /// </summary>
    public ServicePersonAI()
    {
    }

    /// <summary>
    /// Starts the path find.
    /// </summary>
    /// <returns><c>true</c>, if path find was started, <c>false</c> otherwise.</returns>
    /// <param name="instanceID">Instance ID.</param>
    /// <param name="citizenData">Citizen data.</param>
    protected override bool StartPathFind(ushort instanceID, ref CitizenInstance citizenData)
    {
        // Always reports success without starting a path, so callers never treat this AI as having
        // failed to path. Subclasses override this to do real path finding.
        return true;
    }

    /// <summary>
    /// Enters the park area.
    /// </summary>
    /// <param name="instanceID">Instance ID.</param>
    /// <param name="citizenData">Citizen data.</param>
    /// <param name="park">Unique ID for the park.</param>
    /// <param name="gateID">Gate ID.</param>
    public override void EnterParkArea(ushort instanceID, ref CitizenInstance citizenData, byte park, ushort gateID)
	{
	}

    /// <summary>
    /// Generates the name.
    /// </summary>
    /// <returns>The name.</returns>
    /// <param name="instanceID">Instance ID.</param>
    /// <param name="useCitizen">if set to <c>true</c> use citizen.</param>
    public override string GenerateName(ushort instanceID, bool useCitizen)
    {
        // An index of -1 means the prefab has no registered name. In that case the method returns
        // null instead of a localized title.
        if (m_info.m_prefabDataIndex != -1)
        {
            string prefabName = PrefabCollection<CitizenInfo>.PrefabName((uint)m_info.m_prefabDataIndex);
            return Locale.Get("SERVICEPERSON_TITLE", prefabName);
        }
        return null;
    }

}
