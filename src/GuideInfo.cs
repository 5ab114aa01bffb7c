/// <summary>
/// One hint that the advisor can show.
/// </summary>
public class GuideInfo
{
	public string m_name;
}
