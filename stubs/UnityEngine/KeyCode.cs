// Stand-in for the engine's KeyCode: key and mouse button codes (characters keep their ASCII codes).
namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Return = 13,
		Escape = 27,
		Space = 32,
		Alpha1 = 49,
		Alpha2 = 50,
		Alpha3 = 51,
		Alpha4 = 52,
		N = 110,
		Y = 121,
		Mouse1 = 324
	}
}
