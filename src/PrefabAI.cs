using UnityEngine;

/// <summary>
/// Behaviour component of a prefab; the prefab binds it and hands it its info.
/// </summary>
public class PrefabAI : MonoBehaviour
{
	public virtual void InitializeAI()
	{
	}

	public virtual void ReleaseAI()
	{
	}
}
