// Stand-in for the game's effect asset (particles, sound, light): holds no render data, so it draws on no layer and at no distance.
using UnityEngine;

public class EffectInfo : MonoBehaviour
{
	/// <summary>
	/// Where an effect is spawned: a point, the surface normal there and a radius.
	/// </summary>
	public struct SpawnArea
	{
		public Vector3 m_position;

		public Vector3 m_normal;

		public float m_radius;

		public SpawnArea(Vector3 position, Vector3 normal, float radius)
		{
			m_position = position;
			m_normal = normal;
			m_radius = radius;
		}
	}

	public virtual void InitializeEffect()
	{
	}

	public virtual void ReleaseEffect()
	{
	}

	/// <summary>
	/// The render group layer the effect draws on, or -1 for none.
	/// </summary>
	public virtual int GroupLayer()
	{
		return -1;
	}

	public virtual float RenderDistance()
	{
		return 0f;
	}
}
