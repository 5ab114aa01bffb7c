/// <summary>
/// A museum: a monument of its own kind, kept out of the monuments' build list.
/// </summary>
public class MuseumAI : MonumentAI
{
}
