/*
 * Runs the tutorial drive, in the parking track's scene that the slides' last page loads
 * (GameController adds it there in tutorial mode). The drive returns to CONST.TUTORIAL_LOADED_BY as
 * the slides set it, unless the opener named its scene in LOADED_FROM; LOADED_FROM is taken once, so
 * no older value holds for a later drive. At the race's start the chase camera takes the tutorial's
 * low mode, and the race's end closes the tutorial.
 */
using System.Collections;
using UnityEngine;

public class TutorialController : MonoBehaviour
{
	public static string LOADED_FROM = string.Empty;
	public static TutorialController INSTANCE;

	void Awake()
	{
		INSTANCE = this;
		if (LOADED_FROM != string.Empty)
		{
			CONST.TUTORIAL_LOADED_BY = LOADED_FROM;
			LOADED_FROM = string.Empty;
		}
	}

	public void InitializeCameraSystem()
	{
		StartCoroutine(UseTutorialCamera());
	}

	// The chase camera starts in the settings' mode on its first frame; the tutorial then drives
	// with the low camera, as the chase camera's own tutorial case does.
	IEnumerator UseTutorialCamera()
	{
		yield return null;
		CONST.InitCameraProperty(eCameraMode.Low);
		GameObject.Find("Main Camera").GetComponent<CameraFollow>().InitializeCamera(eCameraMode.Low);
	}

	public void OnTutorialEnd()
	{
		GameController.GetInstance().CloseTutorial();
	}
}
