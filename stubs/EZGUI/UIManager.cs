// Stands in for the UI toolkit's UIManager: the input switches the game sets (input lock, block,
// multitouch, drag threshold), the UI camera, and the one way to touch a control by its name or
// path (Tap, SetSliderValue), used by the host and the tests; and UIFrontLayer, the full-screen
// layers drawn in front that take every touch while they are shown.
// The instance is made on first use, as an object of the current scene: the game's scenes each
// had their own manager, so a lock or block set before a level load ends with that scene.
using System.Collections.Generic;
using UnityEngine;

public class UIManager : MonoBehaviour
{
	// An entry of uiCameras: the scene's "UICamera", else the main camera.
	public class CameraEntry
	{
		public Camera camera
		{
			get
			{
				foreach (Camera cam in Camera.allCameras)
				{
					if (cam.name == "UICamera")
					{
						return cam;
					}
				}
				return Camera.main;
			}
		}
	}

	private static UIManager s_instance;

	public bool isMultitouchEnabled = true;
	public float dragThreshold;
	public bool blockInput;
	public bool m_isXamlOverride;
	public CameraEntry[] uiCameras = { new CameraEntry() };

	private int m_lockCount;

	public static UIManager instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new GameObject("UIManager").AddComponent<UIManager>();
			}
			return s_instance;
		}
	}

	internal bool IsInputLocked
	{
		get { return m_lockCount > 0; }
	}

	private void Awake()
	{
		if (s_instance == null)
		{
			s_instance = this;
		}
	}

	// Locks nest: each LockInput needs an UnlockInput, or one UnlockInput(true) or ClearInputLock.
	// ClearInputLock also lifts blockInput: the game ends a block set for a capture with it.
	public void LockInput()
	{
		m_lockCount++;
	}

	public void UnlockInput(bool clearAll = false)
	{
		m_lockCount = clearAll ? 0 : Mathf.Max(0, m_lockCount - 1);
	}

	public void ClearInputLock()
	{
		m_lockCount = 0;
		blockInput = false;
	}

	// Taps the live, active button or toggle whose GameObject is named nameOrPath or whose path
	// ends with it ("UIRoot/UIButtonLayer/UIRightBtn"), the whole path from the root as PathOf
	// gives it included. Returns false, and logs why, when there is none or it refuses the touch
	// (hidden, disabled, inactive, behind a front layer, input locked or blocked).
	public static bool Tap(string nameOrPath)
	{
		UIControl control = FindForTouch(nameOrPath, true);
		if (control == null)
		{
			return false;
		}
		Debug.Log("UI: tap " + PathOf(control.transform));
		control.Tap();
		return true;
	}

	// Moves the named slider to value (0 to 1) as a drag does; refused like Tap.
	public static bool SetSliderValue(string nameOrPath, float value)
	{
		UISlider slider = FindForTouch(nameOrPath, false) as UISlider;
		if (slider == null)
		{
			return false;
		}
		Debug.Log("UI: slide " + PathOf(slider.transform) + " to " + value);
		slider.Slide(value);
		return true;
	}

	// The first matching control that takes the touch; else null, with the reason logged.
	private static UIControl FindForTouch(string nameOrPath, bool tap)
	{
		string what = tap ? "tap" : "slide";
		List<UIControl> matches = new List<UIControl>();
		foreach (UIControl c in Object.FindObjectsOfType<UIControl>())
		{
			if ((tap ? c.TakesTaps : c is UISlider) && IsNamed(c.transform, nameOrPath))
			{
				matches.Add(c);
			}
		}
		if (matches.Count == 0)
		{
			Debug.Log("UI: " + what + " " + nameOrPath + " refused: no live, active " + (tap ? "button or toggle" : "slider") + " of that name or path");
			return null;
		}
		foreach (UIControl c in matches)
		{
			if (c.RefusalReason() == null)
			{
				if (matches.Count > 1)
				{
					Debug.Log("UI: " + what + " " + nameOrPath + ": " + matches.Count + " controls match, taking " + PathOf(c.transform));
				}
				return c;
			}
		}
		Debug.Log("UI: " + what + " " + PathOf(matches[0].transform) + " refused: " + matches[0].RefusalReason());
		return null;
	}

	private static bool IsNamed(Transform t, string nameOrPath)
	{
		if (t.name == nameOrPath)
		{
			return true;
		}
		return ("/" + PathOf(t)).EndsWith("/" + nameOrPath);
	}

	public static string PathOf(Transform t)
	{
		string path = t.name;
		for (Transform p = t.parent; p != null; p = p.parent)
		{
			path = p.name + "/" + path;
		}
		return path;
	}
}

// A layer drawn in front of the whole screen (a popup's background, an input prompt): while its
// GameObject is active, a touch lands on it, so only the controls of its prefab (prefab, else its
// own GameObject) take touches. The host marks these layers where it builds their prefabs.
public class UIFrontLayer : MonoBehaviour
{
	public GameObject prefab;

	// The path of a shown front layer that t is behind (in none of the shown layers' prefabs), or null.
	internal static string Covering(Transform t)
	{
		string covering = null;
		foreach (UIFrontLayer layer in FindObjectsOfType<UIFrontLayer>())
		{
			if (t.IsChildOf((layer.prefab != null ? layer.prefab : layer.gameObject).transform))
			{
				return null;
			}
			covering = UIManager.PathOf(layer.transform);
		}
		return covering;
	}
}
