/*
 * Temporary: stands for src/HUDController.cs, which joins the build with the race (issue 7).
 * Outside a race there is no HUD, so GetInstance answers null. Delete this file when
 * HUDController.cs compiles.
 */
using UnityEngine;

public class HUDController : MonoBehaviour
{
	public static HUDController GetInstance()
	{
		return null;
	}

	public void PauseGameByScreenOverlay()
	{
	}
}
