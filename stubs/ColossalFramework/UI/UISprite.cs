// Stand-in for the UI toolkit's UISprite: the name of a sprite in an atlas.
namespace ColossalFramework.UI
{
	public class UISprite : UIComponent
	{
		private UITextureAtlas m_Atlas;

		public UITextureAtlas atlas
		{
			get { return UIView.AtlasOrDefault(m_Atlas); }
			set { m_Atlas = value; }
		}

		public string spriteName { get; set; }
	}
}
