/// <summary>
/// Builds a tooltip from field/value pairs, one "field: value" line each (the fields are
/// LocaleFormatter's), and joins tooltips.
/// </summary>
public static class TooltipHelper
{
	public static string Format(params string[] fieldsAndValues)
	{
		System.Text.StringBuilder builder = new System.Text.StringBuilder();
		for (int i = 0; i + 1 < fieldsAndValues.Length; i += 2)
		{
			if (builder.Length != 0)
			{
				builder.Append('\n');
			}
			builder.Append(fieldsAndValues[i]).Append(": ").Append(fieldsAndValues[i + 1]);
		}
		return builder.ToString();
	}

	public static string Append(string tooltip, string addText)
	{
		if (string.IsNullOrEmpty(tooltip))
		{
			return addText;
		}
		return string.IsNullOrEmpty(addText) ? tooltip : (tooltip + "\n" + addText);
	}
}
