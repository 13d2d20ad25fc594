/*
 * The game's saved values, kept in the engine's PlayerPrefs; adds booleans (stored as 0 or 1).
 */
using UnityEngine;

/// <summary>
/// Every call passes straight to the engine's PlayerPrefs under the same key, so an int and a bool
/// share one store and one key can be read either way; Upgrades saves its bit masks through SetInt
/// here.
/// </summary>
public class PlayerPrefsExt
{
	public static int GetInt(string key, int defaultValue)
	{
		return PlayerPrefs.GetInt(key, defaultValue);
	}

	public static void SetInt(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
	}

	public static float GetFloat(string key, float defaultValue)
	{
		return PlayerPrefs.GetFloat(key, defaultValue);
	}

	public static void SetFloat(string key, float value)
	{
		PlayerPrefs.SetFloat(key, value);
	}

	public static string GetString(string key, string defaultValue)
	{
		return PlayerPrefs.GetString(key, defaultValue);
	}

	public static void SetString(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
	}

	public static bool GetBool(string key, bool defaultValue)
	{
		// Any stored non-zero int reads as true, so a key set with SetInt(key, 5) gives true; a
		// missing key gives defaultValue.
		return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
	}

	public static void SetBool(string key, bool value)
	{
		PlayerPrefs.SetInt(key, value ? 1 : 0);
	}

	public static void Save()
	{
		PlayerPrefs.Save();
	}

	public static void DeleteAll()
	{
		// Removes every saved key, the car upgrade keys included.
		PlayerPrefs.DeleteAll();
	}
}
