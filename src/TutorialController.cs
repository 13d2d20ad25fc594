/*
 * Runs the tutorial race. For now the scene the tutorial was started from, and the end of the
 * tutorial drive, which goes back there; its tasks and cameras join with the tutorial (issue 16).
 */
using UnityEngine;

public class TutorialController : MonoBehaviour
{
	public static string LOADED_FROM = string.Empty;
	public static TutorialController INSTANCE;

	void Awake()
	{
		INSTANCE = this;
	}

	public void InitializeCameraSystem()
	{
	}

	public void OnTutorialEnd()
	{
		GameController.GetInstance().CloseTutorial();
	}
}
