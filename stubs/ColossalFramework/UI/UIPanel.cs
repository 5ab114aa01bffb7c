// Stand-in for the UI toolkit's UIPanel: a container with a background sprite from an atlas.
namespace ColossalFramework.UI
{
	public class UIPanel : UIComponent
	{
		private UITextureAtlas m_Atlas;

		// Without an atlas of its own, a component uses the view's default atlas.
		public UITextureAtlas atlas
		{
			get { return UIView.AtlasOrDefault(m_Atlas); }
			set { m_Atlas = value; }
		}

		public string backgroundSprite { get; set; }
	}
}
