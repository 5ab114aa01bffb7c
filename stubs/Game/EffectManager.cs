// Stand-in for the game's effect manager (particles, sounds, lights at a place): there is no renderer or audio device, so effects are accepted and show nothing.
using ColossalFramework;
using UnityEngine;

public class EffectManager : Singleton<EffectManager>
{
	public void DispatchEffect(EffectInfo effect, InstanceID instance, EffectInfo.SpawnArea spawnArea, Vector3 velocity, float acceleration, float magnitude, AudioManager.AudioGroup audioGroup)
	{
	}

	public void DispatchEffect(EffectInfo effect, EffectInfo.SpawnArea spawnArea, Vector3 velocity, float acceleration, float magnitude, AudioManager.AudioGroup audioGroup, uint startFrame, bool avoidMultipleAudio)
	{
	}
}
