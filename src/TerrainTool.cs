using ColossalFramework;

/// <summary>
/// The landscaping tool's settings: which way it shapes the ground, the brush's size and strength.
/// The flat map has no height map to shape, so the tool only keeps them.
/// </summary>
public class TerrainTool : ToolBase
{
	public enum Mode
	{
		[EnumPosition("Shift", 0)]
		Shift,
		[EnumPosition("Level", 1)]
		Level,
		[EnumPosition("Soften", 2)]
		Soften,
		[EnumPosition("Slope", 3)]
		Slope
	}

	public Mode m_mode;

	public float m_brushSize = 100f;

	public float m_strength = 0.5f;
}
