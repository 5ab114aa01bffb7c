// Stand-in for the framework's Locale: localized texts looked up by ID, optional key and index, read from a plain-text locale data file.
//
// Locale data files: <folder>/<language>.locale, UTF-8, e.g. src/Locale/en.locale. One entry a line:
//   ID=text          an entry of ID with no key
//   ID[KEY]=text     an entry of ID for KEY (KEY may hold any character but ']')
// Repeating the same ID (or ID[KEY]) on later lines gives its next index: the first line is index 0, the next
// index 1, ...; Count gives the number of lines. The text runs from the first '=' after the ID/key to the end of
// the line; "\n" in it is a line break and "\\" a backslash. Blank lines and lines starting with '#' are skipped.
// A lookup that finds nothing returns a visible placeholder instead of throwing: "ID", "ID[KEY]", "ID#2",
// "ID[KEY]#2" (the index shown only when the caller asked for one).
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ColossalFramework.Globalization
{
	public class Locale
	{
		private readonly Dictionary<string, List<string>> m_entries = new Dictionary<string, List<string>>();

		public static Locale Load(string path)
		{
			Locale locale = new Locale();
			foreach (string rawLine in File.ReadAllLines(path, Encoding.UTF8))
			{
				string line = rawLine.TrimEnd('\r');
				if (line.Length == 0 || line[0] == '#')
				{
					continue;
				}
				int equals = line.IndexOf('=');
				int open = line.IndexOf('[');
				string name;
				if (open >= 0 && open < equals)
				{
					int close = line.IndexOf(']', open);
					if (close < 0 || line.IndexOf('=', close) < 0)
					{
						continue;
					}
					equals = line.IndexOf('=', close);
					name = EntryName(line.Substring(0, open).Trim(), line.Substring(open + 1, close - open - 1));
				}
				else if (equals > 0)
				{
					name = EntryName(line.Substring(0, equals).Trim(), null);
				}
				else
				{
					continue;
				}
				List<string> texts;
				if (!locale.m_entries.TryGetValue(name, out texts))
				{
					texts = new List<string>();
					locale.m_entries[name] = texts;
				}
				texts.Add(Unescape(line.Substring(equals + 1)));
			}
			return locale;
		}

		private static string EntryName(string id, string key)
		{
			return key == null ? id : id + "[" + key + "]";
		}

		private static string Unescape(string text)
		{
			if (text.IndexOf('\\') < 0)
			{
				return text;
			}
			StringBuilder builder = new StringBuilder(text.Length);
			for (int i = 0; i < text.Length; i++)
			{
				if (text[i] == '\\' && i + 1 < text.Length && (text[i + 1] == 'n' || text[i + 1] == '\\'))
				{
					i++;
					builder.Append(text[i] == 'n' ? '\n' : '\\');
				}
				else
				{
					builder.Append(text[i]);
				}
			}
			return builder.ToString();
		}

		private static List<string> Find(string id, string key)
		{
			Locale locale = LocaleManager.instance.current;
			List<string> texts;
			return locale != null && locale.m_entries.TryGetValue(EntryName(id, key), out texts) ? texts : null;
		}

		private static string Lookup(string id, string key, int index, bool showIndex)
		{
			List<string> texts = Find(id, key);
			if (texts != null && index >= 0 && index < texts.Count)
			{
				return texts[index];
			}
			return EntryName(id, key) + (showIndex ? "#" + index : string.Empty);
		}

		public static string Get(string id)
		{
			return Lookup(id, null, 0, false);
		}

		public static string Get(string id, string key)
		{
			return Lookup(id, key, 0, false);
		}

		public static string Get(string id, int index)
		{
			return Lookup(id, null, index, true);
		}

		public static string Get(string id, string key, int index)
		{
			return Lookup(id, key, index, true);
		}

		public static bool Exists(string id)
		{
			return Find(id, null) != null;
		}

		public static bool Exists(string id, string key)
		{
			return Find(id, key) != null;
		}

		public static uint Count(string id)
		{
			return CountUnchecked(id, null);
		}

		public static uint Count(string id, string key)
		{
			return CountUnchecked(id, key);
		}

		public static uint CountUnchecked(string id, string key)
		{
			List<string> texts = Find(id, key);
			return texts == null ? 0u : (uint)texts.Count;
		}
	}
}
