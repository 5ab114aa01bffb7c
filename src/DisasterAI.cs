/*
 * Moves a disaster's flags one way, from Emerging to Active to Finished, and measures each phase
 * in frames from m_startFrame or m_activationFrame. Each phase's flag is cleared as the next is
 * set, and the differences use uint subtraction, which stays correct when the frame counter wraps.
 */
using ColossalFramework;
using UnityEngine;

/// <summary>
/// The behaviour of a disaster: it emerges when started, becomes active after m_emergingDuration
/// frames (or at once through ActivateNow), and finishes m_activeDuration frames later.
/// </summary>
public class DisasterAI : PrefabAI
{
	public DisasterInfo m_info;

	public uint m_emergingDuration = 256u;

	public uint m_activeDuration = 1024u;

	public virtual void CreateDisaster(ushort disasterID, ref DisasterData data)
	{
	}

	public virtual void StartNow(ushort disasterID, ref DisasterData data)
	{
		// A disaster that has already emerged, is active or has finished is not restarted, so its
		// first start frame is kept.
		if ((data.m_flags & (DisasterData.Flags.Emerging | DisasterData.Flags.Active | DisasterData.Flags.Finished)) == DisasterData.Flags.None)
		{
			data.m_flags |= DisasterData.Flags.Emerging;
			data.m_startFrame = Singleton<SimulationManager>.instance.m_currentFrameIndex;
		}
	}

	public virtual void ActivateNow(ushort disasterID, ref DisasterData data)
	{
		// Only Active and Finished are checked, so a Created disaster can be activated without
		// ever emerging.
		if ((data.m_flags & (DisasterData.Flags.Active | DisasterData.Flags.Finished)) == DisasterData.Flags.None)
		{
			data.m_flags = (data.m_flags & ~DisasterData.Flags.Emerging) | DisasterData.Flags.Active;
			data.m_activationFrame = Singleton<SimulationManager>.instance.m_currentFrameIndex;
		}
	}

	public virtual void SimulationStep(ushort disasterID, ref DisasterData data)
	{
		uint frame = Singleton<SimulationManager>.instance.m_currentFrameIndex;
		// Example: started at frame 100 with the default 256, it activates on the first step at
		// frame 356 or later.
		if ((data.m_flags & DisasterData.Flags.Emerging) != DisasterData.Flags.None && frame - data.m_startFrame >= m_emergingDuration)
		{
			ActivateNow(disasterID, ref data);
		}
		else if ((data.m_flags & DisasterData.Flags.Active) != DisasterData.Flags.None && frame - data.m_activationFrame >= m_activeDuration)
		{
			// Sitting in the else branch, this never runs on the step that activated the disaster.
			data.m_flags = (data.m_flags & ~DisasterData.Flags.Active) | DisasterData.Flags.Finished;
		}
	}

	/// <summary>
	/// Keeps a target that the player picked on the map.
	/// </summary>
	public virtual void ClampDisasterTarget(ref Vector3 target)
	{
		target.x = Mathf.Clamp(target.x, -ToolBase.MAP_HALF_SIZE, ToolBase.MAP_HALF_SIZE);
		target.z = Mathf.Clamp(target.z, -ToolBase.MAP_HALF_SIZE, ToolBase.MAP_HALF_SIZE);
	}
}
