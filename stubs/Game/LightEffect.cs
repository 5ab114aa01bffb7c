// Stand-in for the game's light effect: a light that can blink; nothing is lit.
public class LightEffect : EffectInfo
{
	public enum BlinkType
	{
		None
	}
}
