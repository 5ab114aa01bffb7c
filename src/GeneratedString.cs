using ColossalFramework.Globalization;

/// <summary>
/// A text kept as the recipe that makes it, so that it follows a change of language.
/// </summary>
public abstract class GeneratedString
{
	public abstract override string ToString();

	public class Locale : GeneratedString
	{
		private string m_id;

		private string m_key;

		public Locale(string id, string key)
		{
			this.m_id = id;
			this.m_key = key;
		}

		public override string ToString()
		{
			return ColossalFramework.Globalization.Locale.Get(this.m_id, this.m_key);
		}
	}
}
