/*
 * Loads a UTF-8 phrase table and translates strings into the active language through the indexer,
 * raising LanguageChanged when the language switches. The first line lists language names. Each
 * later line is a key followed by one value per language, with fields split on commas or equals
 * signs. Lookups return the key itself when no language is active or the translation is missing or
 * empty.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace Rendario.Utility
{
	public class LocaleManager
	{
		static char[] dividers = new char[] {',','='};

		public event EventHandler LanguageChanged;

		private Hashtable phrases;

		private string[] languages;
		public string[] Languages { get { return languages; } }

		private int activeLanguage;
		public string ActiveLanguage
		{
			get
			{
				return activeLanguage < 0 ? null : languages[activeLanguage];
			}
			set
			{
				if (value == null || languages == null) return;	// cannot find anything null
				// An unknown name is ignored, and choosing the current language again raises no
				// event.
				int n = Array.IndexOf(languages, value, 0, languages.Length);
				if (n >= 0 && activeLanguage != n) 
				{
					activeLanguage = n;
					OnLanguageChanged();
				}
			}
		}

		// implementation if indexer
		public string this[string str]
		{
			get
			{
				// if no localization defined - return as is
				if (activeLanguage == -1) return str;

				if (!phrases.ContainsKey(str)) return str;
				
				string[] values = (string[]) phrases[str];

				// A row shorter than the language list returns the key. For example, with header
				// en,de and row hello=hi, activeLanguage 1 finds one value and returns hello.
				if (values.Length <= activeLanguage) return str;

				// if this value in current language doesn't exist
				if (values[activeLanguage] == null || values[activeLanguage].Length == 0) return str;

				return values[activeLanguage];
			}
		}

		public LocaleManager(string dataFile)
		{
			phrases = new Hashtable();

			if (dataFile == null) 
			{
				activeLanguage = -1;
				return;
			}

			LoadData(dataFile);
			// A missing or empty file leaves activeLanguage at -1, as set in LoadData, so the
			// indexer returns every string unchanged.
			if (languages != null && languages.Length > 0) activeLanguage = 0;
		}

		private void LoadData(string filename)
		{
			phrases.Clear();
			activeLanguage = -1;

			if (!File.Exists(filename)) return;

			FileStream fs = null;
			StreamReader sr = null;

			try
			{
				fs = new FileStream(filename, FileMode.Open);
				sr = new StreamReader(fs, Encoding.UTF8);
				string line = sr.ReadLine();				
				if (line != null)
				{
					// first line contains a list of supported languages
					languages = line.Split(dividers);
					if (languages.Length < 1) return;
					while ((line = sr.ReadLine()) != null)
					{
						// parsing line text
						string[] words = line.Split(dividers);
						if (words.Length > 0)
						{
							// first item in the row is a key;
							string key = words[0];
							string[] values = new string[words.Length - 1];
							Array.Copy(words, 1, values, 0, words.Length - 1);
							phrases[key] = values;
						}
					} 
				}
			}
			catch 
			{
				phrases.Clear();
			}
			finally
			{
				if (sr != null) sr.Close();
			}
		}

		protected void OnLanguageChanged()
		{
			if (LanguageChanged != null) LanguageChanged(this, EventArgs.Empty);
		}

		public void ForceLanguageChanged()
		{
			OnLanguageChanged();
		}
	}
}
