// Stand-in for the framework's saved settings: SavedBool/SavedInt/SavedFloat/SavedString kept by name in settings files on disk.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace ColossalFramework
{
	// One settings file: "<folder>/<fileName>.cfg", one "name=value" line per setting (values in invariant culture,
	// backslash, newline and '=' in names escaped with '\'). The folder is $GAME_SETTINGS_DIR, else
	// "<temp>/GameSettings". The file is read on first use and rewritten whenever an auto-updating value is set.
	public class SettingsFile
	{
		private static readonly Dictionary<string, SettingsFile> sFiles = new Dictionary<string, SettingsFile>();

		private readonly Dictionary<string, string> m_values = new Dictionary<string, string>();

		public readonly string pathName;

		public static string settingsFolder
		{
			get
			{
				string folder = Environment.GetEnvironmentVariable("GAME_SETTINGS_DIR");
				return string.IsNullOrEmpty(folder) ? Path.Combine(Path.GetTempPath(), "GameSettings") : folder;
			}
		}

		private SettingsFile(string fileName)
		{
			// Settings here are kept as plain-text .cfg files under settingsFolder, while the
			// framework's own settings files use the .cgs extension in the game's settings
			// location.
			pathName = Path.Combine(settingsFolder, fileName + ".cfg");
			if (File.Exists(pathName))
			{
				foreach (string line in File.ReadAllLines(pathName))
				{
					int split = FindSeparator(line);
					if (split > 0)
					{
						m_values[Unescape(line.Substring(0, split))] = Unescape(line.Substring(split + 1));
					}
				}
			}
		}

		/// <summary>
		/// Any file name gets its file on first request in this stub, while the framework only
		/// finds settings files that have been registered through GameSettings.AddSettingsFile.
		/// </summary>
		public static SettingsFile Get(string fileName)
		{
			lock (sFiles)
			{
				SettingsFile file;
				if (!sFiles.TryGetValue(fileName, out file))
				{
					file = new SettingsFile(fileName);
					sFiles[fileName] = file;
				}
				return file;
			}
		}

		public bool TryGet(string name, out string value)
		{
			lock (m_values)
			{
				return m_values.TryGetValue(name, out value);
			}
		}

		public void Set(string name, string value, bool save)
		{
			lock (m_values)
			{
				m_values[name] = value;
				if (save)
				{
					Save();
				}
			}
		}

		public void Save()
		{
			lock (m_values)
			{
				StringBuilder builder = new StringBuilder();
				foreach (KeyValuePair<string, string> pair in m_values)
				{
					builder.Append(Escape(pair.Key)).Append('=').Append(Escape(pair.Value)).Append('\n');
				}
				Directory.CreateDirectory(Path.GetDirectoryName(pathName));
				File.WriteAllText(pathName, builder.ToString());
			}
		}

		private static int FindSeparator(string line)
		{
			for (int i = 0; i < line.Length; i++)
			{
				if (line[i] == '\\')
				{
					i++;
				}
				else if (line[i] == '=')
				{
					return i;
				}
			}
			return -1;
		}

		private static string Escape(string text)
		{
			return text.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("=", "\\=");
		}

		private static string Unescape(string text)
		{
			StringBuilder builder = new StringBuilder(text.Length);
			for (int i = 0; i < text.Length; i++)
			{
				if (text[i] == '\\' && i + 1 < text.Length)
				{
					i++;
					builder.Append(text[i] == 'n' ? '\n' : text[i]);
				}
				else
				{
					builder.Append(text[i]);
				}
			}
			return builder.ToString();
		}
	}

	// A named value in a settings file: the default until set; setting it writes the file when autoUpdate is on.
	public abstract class SavedValue<T>
	{
		public readonly string name;

		public readonly string fileName;

		private readonly T m_defaultValue;

		private readonly bool m_autoUpdate;

		protected SavedValue(string name, string fileName, T defaultValue, bool autoUpdate)
		{
			this.name = name;
			this.fileName = fileName;
			m_defaultValue = defaultValue;
			m_autoUpdate = autoUpdate;
		}

		public T value
		{
			get
			{
				string text;
				T result;
				return SettingsFile.Get(fileName).TryGet(name, out text) && TryParse(text, out result) ? result : m_defaultValue;
			}
			set
			{
				SettingsFile.Get(fileName).Set(name, Format(value), m_autoUpdate);
			}
		}

		protected abstract bool TryParse(string text, out T result);

		protected abstract string Format(T value);

		public override string ToString()
		{
			return Format(value);
		}
	}

	public class SavedBool : SavedValue<bool>
	{
		public SavedBool(string name, string fileName, bool defaultValue = false, bool autoUpdate = false) : base(name, fileName, defaultValue, autoUpdate)
		{
		}

		protected override bool TryParse(string text, out bool result)
		{
			return bool.TryParse(text, out result);
		}

		protected override string Format(bool value)
		{
			return value.ToString();
		}

		public static implicit operator bool(SavedBool saved)
		{
			return saved.value;
		}
	}

	public class SavedInt : SavedValue<int>
	{
		public SavedInt(string name, string fileName, int defaultValue = 0, bool autoUpdate = false) : base(name, fileName, defaultValue, autoUpdate)
		{
		}

		protected override bool TryParse(string text, out int result)
		{
			return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
		}

		protected override string Format(int value)
		{
			return value.ToString(CultureInfo.InvariantCulture);
		}

		public static implicit operator int(SavedInt saved)
		{
			return saved.value;
		}
	}

	public class SavedFloat : SavedValue<float>
	{
		public SavedFloat(string name, string fileName, float defaultValue = 0f, bool autoUpdate = false) : base(name, fileName, defaultValue, autoUpdate)
		{
		}

		protected override bool TryParse(string text, out float result)
		{
			return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
		}

		protected override string Format(float value)
		{
			return value.ToString("R", CultureInfo.InvariantCulture);
		}

		public static implicit operator float(SavedFloat saved)
		{
			return saved.value;
		}
	}

	public class SavedString : SavedValue<string>
	{
		public SavedString(string name, string fileName, string defaultValue = "", bool autoUpdate = false) : base(name, fileName, defaultValue, autoUpdate)
		{
		}

		protected override bool TryParse(string text, out string result)
		{
			result = text;
			return true;
		}

		protected override string Format(string value)
		{
			return value ?? string.Empty;
		}

		public static implicit operator string(SavedString saved)
		{
			return saved.value;
		}
	}
}
