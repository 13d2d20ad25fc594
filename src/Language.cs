/*
 * The game's texts. Each language has a table, a text resource "Languages/<code>" of lines
 * "key=value" (\n in a value is a line break), loaded when first needed and again when the
 * language changes. A key the table lacks, or a missing table, gives the key itself. The texts are
 * in the language setting's language from the start, and in the one SwitchLanguage names after it
 * (kept here, so a profile reset that clears the setting can write it back).
 */
using System.Collections.Generic;
using UnityEngine;

public class Language
{
	private const string TABLE_PATH = "Languages/";

	private static Dictionary<string, string> s_table = null;
	private static LanguageCode s_tableLanguage;
	private static bool s_switched = false;
	private static LanguageCode s_language;

	public static string Get(string key)
	{
		Dictionary<string, string> table = GetTable();
		string text;
		if (key != null && table.TryGetValue(key, out text))
		{
			return text;
		}
		return key;
	}

	/// <summary>
	/// The language the texts are in.
	/// </summary>
	public static LanguageCode CurrentLanguage()
	{
		return s_switched ? s_language : GAME_SETTINGS.Language;
	}

	public static void SwitchLanguage(LanguageCode code)
	{
		s_language = code;
		s_switched = true;
	}

	private static Dictionary<string, string> GetTable()
	{
		LanguageCode language = CurrentLanguage();
		if (s_table != null && s_tableLanguage == language)
		{
			return s_table;
		}

		s_table = new Dictionary<string, string>();
		s_tableLanguage = language;

		TextAsset asset = Resources.Load(TABLE_PATH + language, typeof(TextAsset)) as TextAsset;
		if (asset == null || string.IsNullOrEmpty(asset.text))
		{
			return s_table;
		}

		foreach (string line in asset.text.Split('\n'))
		{
			int separator = line.IndexOf('=');
			if (separator > 0)
			{
				s_table[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).TrimEnd('\r').Replace("\\n", "\n");
			}
		}
		return s_table;
	}
}
