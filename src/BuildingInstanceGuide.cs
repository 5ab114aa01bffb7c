/*
 * Ties a guide hint to one building ID. Activate records the ID only when the base trigger
 * actually activates. Deactivating for another building does nothing, and the ID round-trips
 * through saves after the base data.
 */
using ColossalFramework.IO;

/// <summary>
/// A hint about one building; deactivating it for another building leaves it.
/// </summary>
public class BuildingInstanceGuide : GuideTriggerBase
{
	public ushort m_buildingID;

	public void Activate(GuideInfo guideInfo, ushort buildingID)
	{
		if (base.Activate(guideInfo))
		{
			this.m_buildingID = buildingID;
		}
	}

	public void Deactivate(ushort buildingID, bool disable)
	{
		// Calls made for any other building are ignored, so one building's events can't dismiss
		// another's hint.
		if (this.m_buildingID != buildingID)
		{
			return;
		}
		if (disable)
		{
			base.Disable();
		}
		else
		{
			base.Deactivate();
		}
	}

	public override void Deactivate()
	{
		base.Deactivate();
		// Clearing the ID means a later Deactivate(buildingID, …) no longer matches until the next
		// activation.
		this.m_buildingID = 0;
	}

	public override void Serialize(DataSerializer s)
	{
		base.Serialize(s);
		s.WriteUInt16(this.m_buildingID);
	}

	public override void Deserialize(DataSerializer s)
	{
		base.Deserialize(s);
		// The read order must mirror Serialize: first the base data, then the 16-bit ID.
		this.m_buildingID = (ushort)s.ReadUInt16();
	}
}
