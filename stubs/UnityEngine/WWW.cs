// Stand-in for the engine's WWW web request type (only named by callback signatures; nothing is fetched).
namespace UnityEngine
{
	public sealed class WWW
	{
	}
}
