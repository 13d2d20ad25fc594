/*
 * The race's pause menu (prefab HUD_PAUSE_MENU), shown over the paused race: resume, camera and
 * quit. Resume hides it and resumes the race; the camera button (also the controller's camera key
 * during the race) moves to the next camera mode, kept as the setting; quit asks first, then leaves
 * the race for the screen it was started from.
 */
using UnityEngine;

public class PauseMenuController : MonoBehaviour
{
	public static PauseMenuController INSTANCE;

	public GameObject m_pauseRoot;

	void Awake()
	{
		INSTANCE = this;
		m_pauseRoot = transform.Find("PAUSE_ROOT").gameObject;
		GameUtil.TrySetButtonCallback(m_pauseRoot.transform, "UIResumeBtn", this, "OnResume");
		GameUtil.TrySetButtonCallback(m_pauseRoot.transform, "UICameraBtn", this, "ChangeCameraMode");
		GameUtil.TrySetButtonCallback(m_pauseRoot.transform, "UIQuitBtn", this, "OnQuit");
		SetVisible(false);
	}

	public void SetVisible(bool isVisible)
	{
		m_pauseRoot.SetActive(isVisible);
	}

	/// <summary>
	/// The race stops through GameController; the menu itself only shows (SetVisible).
	/// </summary>
	public void OnPause()
	{
	}

	public void OnResume()
	{
		SetVisible(false);
		GameController.GetInstance().SendMessage("OnGameResume", new GameEvent(GameEvent.RESUME_GAME));
	}

	public void ChangeCameraMode()
	{
		eCameraMode mode = (eCameraMode)(((int)GAME_SETTINGS.CameraMode + 1) % ((int)eCameraMode.first_person + 1));
		GAME_SETTINGS.CameraMode = mode;
		CONST.InitCameraProperty(mode);
		CameraFollow follow = Camera.main.GetComponent<CameraFollow>();
		if (follow != null)
		{
			follow.InitializeCamera(mode, false, true);
		}
	}

	private void OnQuit()
	{
		PopUpController.INSTANCE.ShowYesNoPopup(Language.Get("text_warning"), Language.Get("text_quit_race_popup"), this, "OnQuitConfirm");
	}

	private void OnQuitConfirm()
	{
		Time.timeScale = Timer.RACE_TIME_SCALE;
		GameController.GetInstance().GetPlayer().carSounds.SetMute(true);
		GameController.GetInstance().CleanUpLevel();
		StartCoroutine(LevelLoading.INSTANCE.LoadLevelByName(PlayerPrefs.GetString(CONST.KEY_PREV_SCENE, CONST.MAIN_MENU)));
	}
}
