// Stand-in for the UI toolkit's UIButton: text, sprite names and colours per state, and the state itself.
using UnityEngine;

namespace ColossalFramework.UI
{
	public class UIButton : UITextComponent
	{
		public enum ButtonState
		{
			Normal,
			Focused,
			Hovered,
			Pressed,
			Disabled
		}

		private ButtonState m_State;

		private UITextureAtlas m_Atlas;

		public event PropertyChangedEventHandler<ButtonState> eventButtonStateChanged;

		/// <summary>
		/// In this stub only enabling and focus change the state, while the toolkit's button also
		/// turns Hovered and Pressed as the mouse enters and presses it.
		/// </summary>
		public ButtonState state
		{
			get { return m_State; }
			set
			{
				if (m_State != value)
				{
					m_State = value;
					eventButtonStateChanged?.Invoke(this, value);
				}
			}
		}

		public UITextureAtlas atlas
		{
			get { return UIView.AtlasOrDefault(m_Atlas); }
			set { m_Atlas = value; }
		}

		public string normalFgSprite { get; set; }

		public string focusedFgSprite { get; set; }

		public string hoveredFgSprite { get; set; }

		public string pressedFgSprite { get; set; }

		public string disabledFgSprite { get; set; }

		public Color32 focusedColor { get; set; } = new Color32(255, 255, 255, 255);

		public Color32 hoveredColor { get; set; } = new Color32(255, 255, 255, 255);

		public Color32 pressedColor { get; set; } = new Color32(255, 255, 255, 255);

		public UIComponent group { get; set; }

		public bool tabStrip { get; set; }

		public bool playAudioEvents { get; set; }

		public UIHorizontalAlignment horizontalAlignment { get; set; } = UIHorizontalAlignment.Center;

		public UIVerticalAlignment verticalAlignment { get; set; } = UIVerticalAlignment.Middle;

		protected override void OnIsEnabledChanged()
		{
			state = isEnabled ? ButtonState.Normal : ButtonState.Disabled;
		}

		protected override void OnGotFocus()
		{
			if (isEnabled)
			{
				state = ButtonState.Focused;
			}
		}

		protected override void OnLostFocus()
		{
			if (state == ButtonState.Focused)
			{
				state = ButtonState.Normal;
			}
		}
	}
}
