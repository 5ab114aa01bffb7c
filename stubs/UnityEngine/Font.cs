// Stand-in for the engine's Font: a font asset whose glyph texture "rebuilds" (raising textureRebuilt) when new characters are requested.
using System;
using System.Collections.Generic;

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
		private readonly HashSet<char> m_characters = new HashSet<char>();

		public static event Action<Font> textureRebuilt;

		public void RequestCharactersInTexture(string characters, int size, FontStyle style)
		{
			bool added = false;
			foreach (char c in characters)
			{
				added |= m_characters.Add(c);
			}
			if (added && textureRebuilt != null)
			{
				textureRebuilt(this);
			}
		}
	}
}
