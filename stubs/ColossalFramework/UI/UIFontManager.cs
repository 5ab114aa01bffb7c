// Stand-in for the UI toolkit's UIFontManager: marks fonts dirty and asks every registered user to request its characters again.
using System.Collections.Generic;

namespace ColossalFramework.UI
{
	public static class UIFontManager
	{
		public delegate void CallbackRequestCharacterInfo();

		public static CallbackRequestCharacterInfo callbackRequestCharacterInfo;

		private static readonly HashSet<UIFont> s_DirtyFonts = new HashSet<UIFont>();

		public static bool IsDirty(UIFont font)
		{
			return font != null && s_DirtyFonts.Contains(font);
		}

		// The font is rebuilt: while it is dirty the users request what they need, then it is clean again.
		public static void Invalidate(UIFont font)
		{
			if (font == null)
			{
				return;
			}
			s_DirtyFonts.Add(font);
			try
			{
				callbackRequestCharacterInfo?.Invoke();
			}
			finally
			{
				s_DirtyFonts.Remove(font);
			}
		}
	}
}
