/*
 * Small helpers the screens share: the device id, analytics events, player names and e-mail
 * addresses, finding a child object by name, keeping the purchases (the licence data) across a
 * profile reset, times and units.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using RRPlugin;
using UnityEngine;

public class GameUtil
{
	private const string KEY_UUID = "UUID";
	private const int MAX_NAME_LENGTH = 12;

	/// <summary>
	/// What the player has paid for, besides the full version: the entitlement keys of PlayerProfile.
	/// </summary>
	private static readonly string[] LICENSE_ITEM_KEYS = new string[]
	{
		"DOUBLE_CASH",
		"QUAD_CASH",
		"UNLIMITED_CASH",
		"UNLOCK_ALL_TRACKS",
		"UNLOCK_ALL_CARS",
		"UNLOCK_ALL_UPGRADES"
	};

	private static eAppType s_licenseAppType;
	private static bool[] s_licenseItems = null;

	/// <summary>
	/// The device's id, kept in the saved data from the first launch on.
	/// </summary>
	public static string GetUUID()
	{
		string uuid = PlayerPrefsExt.GetString(KEY_UUID, string.Empty);
		if (string.IsNullOrEmpty(uuid))
		{
			uuid = RRSystemInfo.deviceUniqueIdentifier;
			PlayerPrefsExt.SetString(KEY_UUID, uuid);
			PlayerPrefsExt.Save();
		}
		return uuid;
	}

	public static void LogEventWithParameter(string eventName, string parameter, string value)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add(parameter, value);
		RRPlugins.GetInstance().Analytics.LogEventWithParameters(eventName, parameters);
	}

	/// <summary>
	/// Marks a profile reset in the log.
	/// </summary>
	public static void MarkGreen()
	{
		Debug.Log("<color=green>Profile reset</color>");
	}

	/// <summary>
	/// After the saved data changed under them, refreshes the values kept in memory (the steering
	/// type) and writes the data out.
	/// </summary>
	public static void UpdateCache()
	{
		_ = GAME_SETTINGS.SteeringType;	// reading it refreshes GAME_SETTINGS.SteeringType_Cached
		PlayerPrefsExt.Save();
	}

	/// <summary>
	/// Keeps letters, digits, spaces and _ - . of a name, trimmed to 12 characters.
	/// </summary>
	public static string ValidateName(string name)
	{
		if (name == null)
		{
			return string.Empty;
		}
		StringBuilder valid = new StringBuilder();
		foreach (char c in name)
		{
			if (char.IsLetterOrDigit(c) || c == ' ' || c == '_' || c == '-' || c == '.')
			{
				valid.Append(c);
			}
		}
		string result = valid.ToString().Trim();
		if (result.Length > MAX_NAME_LENGTH)
		{
			result = result.Substring(0, MAX_NAME_LENGTH).Trim();
		}
		return result;
	}

	public static void SetActiveRecursively(GameObject go, bool state)
	{
		go.SetActiveRecursively(state);
	}

	/// <summary>
	/// An address of the form name@domain.tld, without spaces.
	/// </summary>
	public static bool IsValidEmail(string email)
	{
		return Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
	}

	/// <summary>
	/// True when every character of the text is plain ASCII (no accented or non-Latin letters).
	/// </summary>
	public static bool ContainsOnlyASCIICharacter(string text)
	{
		foreach (char c in text)
		{
			if (c > 127)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Binds the button at that path below parent to a method of script; returns the button's
	/// transform, or null when the path leads nowhere.
	/// </summary>
	public static Transform TrySetButtonCallback(Transform parent, string path, MonoBehaviour script, string method)
	{
		Transform child = parent.Find(path);
		if (child != null)
		{
			UIButton button = child.GetComponent<UIButton>();
			button.scriptWithMethodToInvoke = script;
			button.methodToInvoke = method;
		}
		return child;
	}

	/// <summary>
	/// The first object of that name below root, at any depth; else what root's transform finds by
	/// that name (null when there is none).
	/// </summary>
	public static GameObject FindChildByName(GameObject root, string name)
	{
		GameObject found = FindDescendant(root.transform, name);
		if (found == null)
		{
			Transform child = root.transform.Find(name);
			found = child != null ? child.gameObject : null;
		}
		return found;
	}

	private static GameObject FindDescendant(Transform parent, string name)
	{
		foreach (Transform child in parent)
		{
			if (child.name == name)
			{
				return child.gameObject;
			}
			GameObject found = FindDescendant(child, name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	/// <summary>
	/// Remembers the purchases before the saved data is wiped.
	/// </summary>
	public static void SaveLicenseInfo()
	{
		s_licenseAppType = GAME_SETTINGS.AppType;
		s_licenseItems = new bool[LICENSE_ITEM_KEYS.Length];
		for (int i = 0; i < LICENSE_ITEM_KEYS.Length; i++)
		{
			s_licenseItems[i] = PlayerPrefsExt.GetBool(LICENSE_ITEM_KEYS[i], false);
		}
	}

	/// <summary>
	/// Writes the remembered purchases back and applies the unlocks they include.
	/// </summary>
	public static void RestoreLicenseInfo()
	{
		if (s_licenseItems == null)
		{
			return;
		}
		GAME_SETTINGS.AppType = s_licenseAppType;
		for (int i = 0; i < LICENSE_ITEM_KEYS.Length; i++)
		{
			PlayerPrefsExt.SetBool(LICENSE_ITEM_KEYS[i], s_licenseItems[i]);
		}
		s_licenseItems = null;
		PlayerProfile.SyncIAPUnlocks();
		PlayerPrefsExt.Save();
	}

	/// <summary>
	/// The screen rectangle (pixels) that a UI shape covers: width by height around its centre,
	/// scaled by scaleX and scaleY, seen through the camera (no camera: the shape's units are pixels).
	/// </summary>
	public static Rect CreateRectAroundUIShape(Vector3 center, float width, float height, float scaleX, float scaleY, Camera camera)
	{
		Vector3 halfSize = new Vector3(width * scaleX / 2, height * scaleY / 2, 0);
		Vector3 min = center - halfSize;
		Vector3 max = center + halfSize;
		if (camera != null)
		{
			min = camera.WorldToScreenPoint(min);
			max = camera.WorldToScreenPoint(max);
		}
		return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
	}

	/// <summary>
	/// A time as m:ss, or m:ss.hh with the hundredths.
	/// </summary>
	public static string getFormattedTime(float seconds, bool withHundredths)
	{
		int hundredths = Mathf.FloorToInt(Mathf.Max(0f, seconds) * 100f);
		string text = (hundredths / 6000) + ":" + (hundredths / 100 % 60).ToString("00");
		return withHundredths ? text + "." + (hundredths % 100).ToString("00") : text;
	}

	public static string GetFormatedTimeForAchievement(int seconds)
	{
		return getFormattedTime(seconds, false);
	}

	/// <summary>
	/// A board's race time, m:ss.hh.
	/// </summary>
	public static string GetFormatedTimeForLB(float seconds)
	{
		return getFormattedTime(seconds, true);
	}

	public static float MileToKm(float miles)
	{
		return miles * 1.609344f;
	}

	/// <summary>
	/// To a tenth of a mile, as the track details show it.
	/// </summary>
	public static float KmToMile(float km)
	{
		return Mathf.Round(km / 1.609344f * 10f) / 10f;
	}

	/// <summary>
	/// The number written between the first `first` and the next `last` of the text: 3 for
	/// ("ground_0003_col", '_', '_'); -1 when there is none.
	/// </summary>
	public static int GetNumberBetweenCharacters(string text, char first, char last)
	{
		int start = text.IndexOf(first) + 1;
		int end = start > 0 ? text.IndexOf(last, start) : -1;
		int number;
		return end > start && int.TryParse(text.Substring(start, end - start), out number) ? number : -1;
	}

	/// <summary>
	/// The middle of the centres of the object's renderers' bounds (its own and its children's), or
	/// its position when it has none.
	/// </summary>
	public static Vector3 GetGameObjectCenterPosition(GameObject go)
	{
		Renderer[] renderers = go.GetComponentsInChildren<Renderer>();
		if (renderers.Length == 0)
		{
			return go.transform.position;
		}
		Vector3 sum = Vector3.zero;
		foreach (Renderer r in renderers)
		{
			sum += r.bounds.center;
		}
		return sum / renderers.Length;
	}
}
