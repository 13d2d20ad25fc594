/*
 * The HUD's hand layout: which side the steering and the pedals are on (GAME_SETTINGS.HUDLayout;
 * by default the steering on the left, the pedals on the right, and the other way round with
 * layout_left). It places the hand-side controls for the layout, and puts the default back (which
 * the HUD asks for after the steering type changed).
 */
using UnityEngine;

public class UIEditModeHandler : MonoBehaviour
{
	public static UIEditModeHandler INSTANCE;

	private static readonly string[] c_arSteeringSide = { "HUD_STEERING" };
	private static readonly string[] c_arPedalSide = { "HUD_GASPEDAL", "HUD_GASPEDAL_REVERSE_ARROW", "HUD_EBRAKE", "HUD_THROTTLEBAR_A", "HUD_THROTTLEBAR_B" };

	void Awake()
	{
		INSTANCE = this;
	}

	public void InitializeEditMode()
	{
		bool isLeft = GAME_SETTINGS.HUDLayout == eHUDLayout.layout_left;
		Place(c_arSteeringSide, isLeft);
		Place(c_arPedalSide, !isLeft);
	}

	public void ResetToDefaultHandPosition()
	{
		GAME_SETTINGS.HUDLayout = eHUDLayout.default_layout;
		InitializeEditMode();
	}

	/// <summary>
	/// Puts the controls on the right half of the HUD, or mirrored on the left.
	/// </summary>
	private void Place(string[] controls, bool onRight)
	{
		foreach (string name in controls)
		{
			Transform t = GameUtil.FindChildByName(gameObject, name).transform;
			t.localPosition = new Vector3(Mathf.Abs(t.localPosition.x) * (onRight ? 1f : -1f), t.localPosition.y, t.localPosition.z);
		}
	}
}
