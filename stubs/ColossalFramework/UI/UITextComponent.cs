// Stand-in for the UI toolkit's text component base: text and its colour; an auto-sized one is as wide as its text.
using UnityEngine;

namespace ColossalFramework.UI
{
	public abstract class UITextComponent : UIComponent
	{
		// Width of one character (a 16 px font), used to size auto-sized text.
		public const float kCharacterWidth = 8f;

		private string m_Text = string.Empty;

		private bool m_AutoSize;

		public string text
		{
			get { return m_Text; }
			set
			{
				m_Text = value ?? string.Empty;
				OnTextChanged();
			}
		}

		public Color32 textColor { get; set; } = new Color32(255, 255, 255, 255);

		public bool autoSize
		{
			get { return m_AutoSize; }
			set
			{
				m_AutoSize = value;
				FitToText();
			}
		}

		protected virtual void OnTextChanged()
		{
			FitToText();
		}

		private void FitToText()
		{
			if (m_AutoSize)
			{
				width = m_Text.Length * kCharacterWidth;
			}
		}
	}
}
