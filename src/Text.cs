using UnityEngine;
using System.Collections.Generic;
using UnityExtensions;

/// <summary>
/// Static text table shared by the whole game. s_LanguageDict holds one key-to-text table per
/// language, and s_TextDict is the table Get reads. ChangeLanguage must run before Get, because
/// until then s_TextDict is null and Get throws.
/// </summary>
public static class Text
{
	private static Dictionary<TextLanguage,Dictionary<string,string>> s_LanguageDict;

	private static Dictionary<string,string> s_TextDict;

	private static TextLanguage s_language;

	/// <summary>
	/// Row count of the last sheet parsed, header included. A header plus 40 entries gives 41.
	/// </summary>
	private static int m_textLength = 0;

	private static string s_languageISOFormat = "en";

	/// <summary>
	/// Gets the current game text language.
	/// </summary>
	/// <value>The current game text language.</value>
	public static TextLanguage Language {
		get { return s_language; }
	}
	
	/// <summary>
	/// Gets the game text language in ISO format (2 letter standard)
	/// </summary>
	/// <value>The game text language in ISO format.</value>
	public static string LanguageISOFormat {
		get { return s_languageISOFormat; }
	}

	/// <summary>
	/// Sizes the text table row count.
	/// </summary>
	/// <returns>The table row count.</returns>
	public static int Size(){
		return m_textLength;
	}

	/// <summary>
	/// Converts the ISO code (size 2) to the enum value used for comparison.
	/// </summary>
	/// <returns>The text language from I SO code.</returns>
	/// <param name="isoCode">ISO code. (2 character size)</param>
	public static TextLanguage getTextLanguageFromISOCode (string isoCode)
	{
		// Matching is case-insensitive, so "ja" and "JA" both match. Any unlisted code falls
		// through to ENGLISH, and a null code throws.
		if (isoCode.ToUpper ().Equals ("EN"))
		{
			return TextLanguage.ENGLISH;
		}
		else if (isoCode.ToUpper ().Equals ("JA"))
		{
			return TextLanguage.JAPANESE;
		}
		else if (isoCode.ToUpper ().Equals ("KO"))
		{
			return TextLanguage.KOREAN;
		}
		else if (isoCode.ToUpper ().Equals ("ZH-HANT"))
		{
			return TextLanguage.TRADITIONALCHINESE;
		}
		else if (isoCode.ToUpper ().Equals ("ZH-HANS"))
		{
			return TextLanguage.SIMPLIFIEDCHINESE;
		}
		else if(isoCode.ToUpper().Equals("FR"))
		{
			return TextLanguage.FRENCH;
		}
		else if (isoCode.ToUpper().Equals("IT"))
		{
			return TextLanguage.ITALIAN;
		}
		else if (isoCode.ToUpper().Equals("DE"))
		{
			return TextLanguage.GERMAN;
		}
		else if (isoCode.ToUpper().Equals("ES"))
		{
			return TextLanguage.SPANISH;
		}
		else if (isoCode.ToUpper().Equals("PT"))
		{
			return TextLanguage.PORTUGUESE;
		}
		else if (isoCode.ToUpper().Equals("RU"))
		{
			return TextLanguage.RUSSIAN;
		}
		else
		{
			return TextLanguage.ENGLISH;
		}

	}

	/// <summary>
	/// Sizes the text table row count by a certain formatted keyword.
	/// </summary>
	/// <returns>The table row count by key.</returns>
	public static int SizeByKey( string key ){
		int cnt = 0;
		string val = string.Empty;
		int i = 0;
		while( true ){
			// {1:D2} pads to two digits. Key "TIP" probes TIP01, TIP02 and so on, then TIP100 once
			// past 99.
			string test = string.Format( "{0}{1:D2}", key, (i+1) );
			val = Get( test );
			// Get returns the key itself on a miss, so an unchanged result ends the count. With
			// TIP01 to TIP03 present, the probe for TIP04 fails and 3 is returned. A gap stops the
			// count, and an entry whose text equals its own key also ends it.
			if( string.Equals( val, test ) == true ){
				cnt = i;
				break;
			}
			++i;
		}
		return cnt;
	}

	/// <summary>
	/// Gets the localized text based on the key passed.
	/// </summary>
	/// <returns>The get.</returns>
	/// <param name="key">Key.</param>
	public static string Get(string key)
	{
		if (s_TextDict.ContainsKey(key))
		{
			return s_TextDict[key];
		}
		else
		{
			// A missing key comes back unchanged rather than null, so the key itself is what gets
			// displayed.
			return key;
		}
	}

	/// <summary>
	/// Changes the game text to the language specified.
	/// </summary>
	/// <param name="language">Language.</param>
	public static void ChangeLanguage(TextLanguage language)
	{
		s_language = language;

		switch( language )
		{
		case TextLanguage.JAPANESE:
			s_languageISOFormat = "JA";
			break;
		case TextLanguage.KOREAN:
			s_languageISOFormat = "KO";
			break;
		case TextLanguage.TRADITIONALCHINESE:
			s_languageISOFormat = "ZH_HANT";
			break;
		case TextLanguage.SIMPLIFIEDCHINESE:
			s_languageISOFormat = "ZH_HANS";
			break;
		case TextLanguage.FRENCH:
			s_languageISOFormat = "FR";
			break;
		case TextLanguage.ITALIAN:
			s_languageISOFormat = "IT";
			break;
		case TextLanguage.GERMAN:
			s_languageISOFormat = "DE";
			break;
		case TextLanguage.SPANISH:
			s_languageISOFormat = "ES";
			break;
		case TextLanguage.PORTUGUESE:
			s_languageISOFormat = "PT";
			break;
		case TextLanguage.RUSSIAN:
			s_languageISOFormat = "RU";
			break;
		default:
			// ENGLISH and any other unlisted value land here, so s_language always pairs with a
			// code set in this switch.
			s_language = TextLanguage.ENGLISH;
			s_languageISOFormat = "EN";
			break;
		}

		// The sheet is parsed only on the first call. Later calls just switch tables.
		if(s_LanguageDict == null)
		{
			s_LanguageDict = new Dictionary<TextLanguage, Dictionary<string, string>>();
			LoadLocalizedTextFromDisk();
		}

		// TryGetValue sets s_TextDict to null when the language has no table, and the check below
		// relies on that. If English is missing too, s_TextDict stays null.
		s_LanguageDict.TryGetValue (s_language, out s_TextDict);

		// Note: Making sure to check if the specified language is available. If not, will default to English.
		if(s_TextDict == null)
		{
			s_LanguageDict.TryGetValue (TextLanguage.ENGLISH, out s_TextDict);
		}
	}

	/// <summary>
	/// Loads the localized text from disk.
	/// </summary>
	/// <param name="IOSFormat">ISO format.</param>
	public static void LoadLocalizedTextFromDisk(string IOSFormat)
	{
		TextAsset textDatasheet = EvbeDor.Service.Get<AssetService>().LoadFromResource("Text", IOSFormat) as TextAsset;
		
		LoadLocalizedTextFromDisk(textDatasheet);
	}
	
	/// <summary>
	/// Loads the text data from text datasheet.
	/// Note: Should be in the order of Key then Values.
	///		ie. key, value
	/// </summary>
	/// <param name="textDatasheet">Text datasheet.</param>
	public static void LoadLocalizedTextFromDisk(TextAsset textDatasheet)
	{
		// Adds rows into the current s_TextDict in place, which is the same table stored in
		// s_LanguageDict for the active language. s_TextDict must already be set. Row 0 is a
		// header and is skipped, and on a duplicate key the first value is kept.
		List<List<string>> text = textDatasheet.text.Parse();

		m_textLength = text.Count;

		for (int i = 1; i < text.Count; i++)
		{
			string key = text[i][0].Trim();
			string value = text[i][1].Trim();
			if (!s_TextDict.ContainsKey(key))
			{
				s_TextDict.Add(key, value);
			}
			else
			{
				Debug.LogWarning("Complain duplicate key: "+key);
			}
		}
	}

	/// <summary>
	/// Loads the localized text from DLC.
	/// </summary>
	public static void LoadLocalizedTextFromDLC( bool overWrite )
	{
		// Falls back to the disk sheet when the asset is missing. Both paths expect s_LanguageDict
		// to exist, so ChangeLanguage must have run first.
		TextAsset localized_text = EvbeDor.Service.Get<GlobalAssetService>().getAsset("g4", "localized") as TextAsset;
		if (localized_text == null)
		{
			LoadLocalizedTextFromDisk();
		}
		else
		{
			List<List<string>> text = localized_text.text.Parse();

			m_textLength = text.Count;

			// In the header row, column 0 is the key column and columns 1 onward are language
			// codes.
			for (int i = 1; i < text[0].Count; i++)
			{
				TextLanguage language = getTextLanguageFromISOCode(text[0][i]);

				// Without overWrite, a language already loaded keeps its old table. After a
				// replacement, s_TextDict still points at the old table until ChangeLanguage runs
				// again.
				if( overWrite == true && s_LanguageDict.ContainsKey(language) ){
					s_LanguageDict[language] = null;
					s_LanguageDict.Remove(language);
				}

				if(!s_LanguageDict.ContainsKey(language))
				{
					Dictionary<string, string> languageDict = new Dictionary<string, string>();

					for (int j = 1; j < text.Count; j++)
					{
						string key = text[j][0].Trim();
						string value = text[j][i].Trim();
						if (!languageDict.ContainsKey(key))
						{
							languageDict.Add(key, value);
						}
						else if (!value.Equals(languageDict[key]))
						{
							Debug.LogWarning("Complain duplicate key: "+key+"with different values");
						}
					}
					s_LanguageDict.Add(language, languageDict);
				}
			}
		}
	}
	
	/// <summary>
	/// Reloads the localized text from disk.
	/// </summary>
	public static void ReloadLocalizedTextFromDisk()
	{
		if(s_LanguageDict != null)
		{
			// A fresh table set is needed because the loader skips languages already present.
			// s_TextDict keeps the old table until ChangeLanguage is called.
			s_LanguageDict = new Dictionary<TextLanguage, Dictionary<string, string>>();
		}
		LoadLocalizedTextFromDisk();
	}

	/// <summary>
	/// Loads the localized text from disk.
	/// </summary>
	public static void LoadLocalizedTextFromDisk()
	{
		TextAsset textDatasheet = EvbeDor.Service.Get<AssetService>().LoadFromResource("Text", "localized") as TextAsset;
		List<List<string>> text = new List<List<string>>();

		string dlcTextPath = LocalPath.DLCPath + "localized.csv";

		// A localized.csv in the DLC folder replaces the bundled sheet entirely. The bundled asset
		// is still loaded above but then goes unused.
		if(System.IO.File.Exists(dlcTextPath))
		{
			text = System.IO.File.ReadAllText(dlcTextPath).Parse();
		}
		else
		{
			text = textDatasheet.text.Parse();
		}

		m_textLength = text.Count;

		for (int i = 1; i < text[0].Count; i++)
		{
			TextLanguage language = getTextLanguageFromISOCode(text[0][i]);
			
			// Unknown header codes map to ENGLISH. When two columns resolve to the same language,
			// only the first one builds a table.
			if(!s_LanguageDict.ContainsKey(language))
			{
				Dictionary<string, string> languageDict = new Dictionary<string, string>();

				for (int j = 1; j < text.Count; j++)
				{
					string key = text[j][0].Trim();
					string value = text[j][i].Trim();
					if (!languageDict.ContainsKey(key))
					{
						languageDict.Add(key, value);
					}
					else if (!value.Equals(languageDict[key]))
					{
						Debug.LogWarning("Complain duplicate key: "+key+"with different values");
					}
				}
				s_LanguageDict.Add(language, languageDict);
			}
		}
	}
}
