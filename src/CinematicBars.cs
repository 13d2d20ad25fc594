/*
 * The intro's cinematic view on the HUD (HUD_CINEMATIC): its wide-screen bars, top and bottom, go
 * when the countdown sequence begins (DoWideOut).
 */
using UnityEngine;

public class CinematicBars : MonoBehaviour
{
	private static readonly string[] c_arBars = { "BAR_TOP", "BAR_BOTTOM" };

	void DoWideOut()
	{
		foreach (string bar in c_arBars)
		{
			transform.Find(bar).gameObject.SetActive(false);
		}
	}
}
