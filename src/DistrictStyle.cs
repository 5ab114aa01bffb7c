/// <summary>
/// A named set of buildings a district can be given; districts refer to it by its one-based place
/// in DistrictManager.m_Styles and saves by its full name.
/// </summary>
public class DistrictStyle
{
	public DistrictStyle(string fullName)
	{
		this.FullName = fullName;
	}

	public string FullName { get; private set; }
}
