// Stand-in for the UI toolkit's layout enums: alignments, pivot points, anchors and tooltip anchoring.

namespace ColossalFramework.UI
{
	public enum UIHorizontalAlignment
	{
		Left,
		Center,
		Right
	}

	public enum UIVerticalAlignment
	{
		Top,
		Middle,
		Bottom
	}

	public enum UIPivotPoint
	{
		TopLeft,
		TopCenter,
		TopRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		BottomLeft,
		BottomCenter,
		BottomRight
	}

	public enum UITooltipAnchor
	{
		Floating,
		Anchored
	}
}
