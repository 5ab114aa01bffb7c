// Stand-in for the UI toolkit's layout enums: alignments, pivot points, anchors and tooltip anchoring.
using System;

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

	[Flags]
	public enum UIAnchorStyle
	{
		None = 0,
		Top = 1,
		Bottom = 2,
		Left = 4,
		Right = 8,
		All = 15,
		CenterHorizontal = 64,
		CenterVertical = 128,
		Proportional = 256
	}

	public enum UITooltipAnchor
	{
		Floating,
		Anchored
	}
}
