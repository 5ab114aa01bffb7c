using System;

/// <summary>
/// Thrown while a prefab is initialized or checked; names the prefab at fault.
/// </summary>
public class PrefabException : Exception
{
	public PrefabInfo m_prefabInfo;

	public PrefabException(PrefabInfo prefabInfo, string message) : base(message)
	{
		this.m_prefabInfo = prefabInfo;
	}
}
