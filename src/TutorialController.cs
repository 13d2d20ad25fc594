/*
 * Runs the tutorial drive, in the tutorial's track scene (GameController adds it there in tutorial
 * mode). The scene that opened the tutorial (LOADED_FROM, when the opener names it) becomes the
 * scene the drive returns to (CONST.TUTORIAL_LOADED_BY); at the race's start the chase camera takes
 * the tutorial's low mode, and the race's end closes the tutorial.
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
