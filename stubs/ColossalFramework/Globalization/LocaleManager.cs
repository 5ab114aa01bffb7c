// Stand-in for the framework's LocaleManager: finds the locale data files, loads the current language and tells listeners when it changes.
//
// The folder is $GAME_LOCALE_DIR, else "Locale" in the program's folder, where the build copies src/Locale. Each "<id>.locale" file there is a supported language (ids sorted); "en" (or the
// first one) is loaded on first use. See Locale.cs for the file format.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace ColossalFramework.Globalization
{
	public class LocaleManager : SingletonLite<LocaleManager>
	{
		public delegate void LocaleChangedHandler();

		public static event LocaleChangedHandler eventLocaleChanged;

		private readonly string m_folder;

		private CultureInfo m_cultureInfo = CultureInfo.InvariantCulture;

		public readonly string[] supportedLocaleIDs;

		// Display names for the language list (the culture's native name where the platform knows it).
		public readonly string[] supportedLocales;

		internal Locale current { get; private set; }

		public string language { get; private set; }

		public static CultureInfo cultureInfo
		{
			get { return instance.m_cultureInfo; }
		}

		public LocaleManager()
		{
			m_folder = FindFolder();
			List<string> ids = new List<string>();
			if (m_folder != null)
			{
				foreach (string file in Directory.GetFiles(m_folder, "*.locale"))
				{
					ids.Add(Path.GetFileNameWithoutExtension(file));
				}
			}
			ids.Sort(StringComparer.Ordinal);
			supportedLocaleIDs = ids.ToArray();
			supportedLocales = new string[ids.Count];
			for (int i = 0; i < ids.Count; i++)
			{
				CultureInfo culture = Culture(ids[i]);
				supportedLocales[i] = culture == CultureInfo.InvariantCulture ? ids[i] : culture.NativeName;
			}
			int index = GetLocaleIndex("en");
			Load(index >= 0 ? index : 0);
		}

		private static string FindFolder()
		{
			string folder = Environment.GetEnvironmentVariable("GAME_LOCALE_DIR");
			if (!string.IsNullOrEmpty(folder))
			{
				return folder;
			}
			folder = Path.Combine(AppContext.BaseDirectory, "Locale");
			return Directory.Exists(folder) ? folder : null;
		}

		private static CultureInfo Culture(string id)
		{
			try
			{
				return CultureInfo.GetCultureInfo(id);
			}
			catch (CultureNotFoundException)
			{
				return CultureInfo.InvariantCulture;
			}
		}

		// -1 when the language has no locale file.
		public int GetLocaleIndex(string id)
		{
			return Array.IndexOf(supportedLocaleIDs, id);
		}

		public void LoadLocaleByIndex(int index)
		{
			Load(index);
			eventLocaleChanged?.Invoke();
		}

		private void Load(int index)
		{
			if (index < 0 || index >= supportedLocaleIDs.Length)
			{
				return;
			}
			language = supportedLocaleIDs[index];
			current = Locale.Load(Path.Combine(m_folder, language + ".locale"));
			m_cultureInfo = Culture(language);
		}
	}
}
