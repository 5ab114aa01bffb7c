// Stand-in for the framework's string helpers: StringUtils.SafeFormat and the string/enum extensions the files call.
using System;
using System.Text;

namespace ColossalFramework
{
	public static class StringUtils
	{
		// string.Format that never throws: a malformed format or missing argument gives the format back unchanged.
		public static string SafeFormat(string format, params object[] args)
		{
			if (format == null)
			{
				return string.Empty;
			}
			try
			{
				return string.Format(format, args);
			}
			catch (FormatException)
			{
				return format;
			}
		}
	}

	public static class StringExtensions
	{
		// "BigParkBench" -> "Big Park Bench".
		public static string SplitUppercase(this string text)
		{
			StringBuilder builder = new StringBuilder(text.Length + 8);
			for (int i = 0; i < text.Length; i++)
			{
				if (i > 0 && char.IsUpper(text[i]) && !char.IsUpper(text[i - 1]) && text[i - 1] != ' ')
				{
					builder.Append(' ');
				}
				builder.Append(text[i]);
			}
			return builder.ToString();
		}
	}

	public static class EnumExtensions
	{
		public static string Name<T>(this T value) where T : struct, Enum
		{
			return value.ToString();
		}
	}
}
