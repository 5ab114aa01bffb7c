// Stand-in for the engine's Font: a font asset; with no renderer its glyph texture is never rebuilt.
using System;

namespace UnityEngine
{
	public enum FontStyle
	{
		Normal,
		Bold,
		Italic,
		BoldAndItalic
	}

	public sealed class Font : Object
	{
#pragma warning disable 67
		public static event Action<Font> textureRebuilt;
#pragma warning restore 67
	}
}
