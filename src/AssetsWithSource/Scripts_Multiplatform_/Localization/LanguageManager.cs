/*
 * Lazily created singleton holding one language's key-to-text table. The constructor loads the
 * language saved in PlayerPrefs and falls back to English. TrySetLanguage loads a new table, saves
 * the key and raises OnChangeLanguage so listeners can refresh their texts. GetText returns the
 * key itself when no text is found.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Texts of the game in the selected language.
/// Language files: Resources/Languages/&lt;language key&gt;.txt, one "key=value" a line ("\n" in a value is a line break, lines starting with '#' are comments).
/// </summary>
public class LanguageManager
{
	public const string DEFAULT_LANGUAGE = "English";

	private const string LANGUAGES_FOLDER = "Languages/";
	private const string SELECTED_LANGUAGE_KEY = "selectedLanguage";

	private static LanguageManager instance;

	private static object objectlock = new object();

	public delegate void ChangeLanguageDelegate();
	public event ChangeLanguageDelegate OnChangeLanguage;

	public string SelectedLanguage { get; private set; }

	private Dictionary<string, string> _texts;

	private LanguageManager()
	{
		string language = PlayerPrefs.GetString(SELECTED_LANGUAGE_KEY);
		// With no saved key the load fails, so English is loaded.
		if (!LoadLanguage(language))
		{
			LoadLanguage(DEFAULT_LANGUAGE);
		}
	}

	/// <summary>  Singletone realization.  </summary>
	public static LanguageManager Instance
	{
		get
		{
			// The lock makes concurrent first accesses create only one instance.
			lock (objectlock)
			{
				if (instance == null)
				{
					instance = new LanguageManager();
				}
				return instance;
			}
		}
	}

	public static string GetText(string key)
	{
		string text;
		if (key != null && Instance._texts != null && Instance._texts.TryGetValue(key, out text))
		{
			return text;
		}
		// A missing text shows as its key, e.g. "runes_caps", so untranslated entries stay
		// visible.
		return key;
	}

	public bool IsLanguageKeyExist(string languageKey)
	{
		// Loads the file only to test for it; the current language is unchanged.
		return LoadLanguageFile(languageKey) != null;
	}

	public bool TrySetLanguage(string languageKey)
	{
		// On failure the current table and the saved setting are kept.
		if (!LoadLanguage(languageKey))
		{
			return false;
		}

		PlayerPrefs.SetString(SELECTED_LANGUAGE_KEY, languageKey);
		PlayerPrefs.Save();

		if (OnChangeLanguage != null)
		{
			OnChangeLanguage();
		}
		return true;
	}

	private bool LoadLanguage(string languageKey)
	{
		TextAsset file = LoadLanguageFile(languageKey);
		if (file == null)
		{
			return false;
		}

		_texts = ParseTexts(file.text);
		SelectedLanguage = languageKey;
		return true;
	}

	private static TextAsset LoadLanguageFile(string languageKey)
	{
		if (string.IsNullOrEmpty(languageKey))
		{
			return null;
		}
		return Resources.Load<TextAsset>(LANGUAGES_FOLDER + languageKey);
	}

	private static Dictionary<string, string> ParseTexts(string fileText)
	{
		Dictionary<string, string> texts = new Dictionary<string, string>();
		string[] lines = fileText.Split('\n');
		for (int i = 0; i < lines.Length; i++)
		{
			string line = lines[i].TrimEnd('\r');
			if (line.Length == 0 || line.StartsWith("#"))
			{
				continue;
			}

			int separator = line.IndexOf('=');
			// Lines without '=' or starting with '=' (an empty key) are skipped.
			if (separator <= 0)
			{
				continue;
			}

			string key = line.Substring(0, separator).Trim();
			// Only the first '=' splits, so a value may contain '='. The key is trimmed but the
			// value keeps its spaces, and a later duplicate key overwrites an earlier one.
			texts[key] = line.Substring(separator + 1).Replace("\\n", "\n");
		}
		return texts;
	}
}
