using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class GameSettingsTests
{
	/// <summary>
	/// Root prefix for GameObject.Find; paths below it name objects of the options screen.
	/// </summary>
	const string OPTIONS = "OPTIONS_1280(Clone)/";
	const string PROGRESS = "PROFILE_MANAGER/UIGameProgressLayer/UITextLayer/";

	// From the main menu into the options, as its Options button goes there.
	internal static RRGameSettingsController Open()
	{
		Fresh.Launch();
		// Set to 1 before reaching the menu so that Open arrives with no settings tip popup; the
		// first test shows the tip appearing and the value turning 1 when it is left unset.
		GAME_SETTINGS.ShowSettingsTip = 1;
		Fresh.StartToMainMenu();
		return OpenFromMenu();
	}

	static RRGameSettingsController OpenFromMenu()
	{
		Fresh.Tap("UIOptionsBtn");
		return Shown();
	}

	// The options screen once its scene is loaded and its prefab built.
	static RRGameSettingsController Shown()
	{
		// Waits for the scene, then for the controller's isInit, then one more second.
		Fresh.WaitForScreen<RRGameSettingsController>("game_options");
		return Object.FindObjectOfType<RRGameSettingsController>();
	}

	// Types into the open input dialog and confirms.
	static void Enter(string keys)
	{
		// Type ends by pressing Return, which closes the keyboard; the dialog's confirm button is
		// a separate tap.
		Fresh.Type(keys);
		Fresh.Tap("UIConfirmBtn");
	}

	// The label at that path below the options screen (null when it is not shown).
	static string Label(string path)
	{
		GameObject go = GameObject.Find(OPTIONS + path);
		// Gives null for a hidden panel's labels, so callers can assert a label is absent without
		// a lookup failing.
		return go != null ? go.GetComponent<SpriteText>().Text : null;
	}

	static UIStateToggleBtn Toggle(string path)
	{
		return GameObject.Find(OPTIONS + path).GetComponent<UIStateToggleBtn>();
	}

	[Fact]
	public void EachTabShowsItsPanelAndTheSettingsTipShowsOnce()
	{
		Fresh.Launch();
		Fresh.StartToMainMenu();
		OpenFromMenu();
		Assert.True(PopUpController.INSTANCE.IsPopupActive());
		// Opening the options once is enough to flag the tip as shown.
		Assert.Equal(1, GAME_SETTINGS.ShowSettingsTip);
		Fresh.Tap("UICloseBtn");

		string[] panels = { "GAME_SETTINGS", "AUDIO_SETTINGS", "PROFILE_MANAGER", "LANGUAGE_SELECT" };
		string[] tabs = { "UIGameSettingsBtn", "UIAudioBtn", "UIGameProfilesBtn", "UILanguageBtn" };
		string[] titles = { "game_settings", "option_audio_settings", "text_profile_manager", "text_language_selection" };
		// Starts at the audio tab because the game settings panel (index 0) is shown on arrival;
		// ending at 0 checks the way back to it.
		foreach (int shown in new[] { 1, 2, 3, 0 })
		{
			Fresh.Tap(tabs[shown]);
			for (int i = 0; i < 4; i++)
			{
				// Relies on GameObject.Find not finding inactive panels, so only the chosen panel
				// is found.
				Assert.Equal(i == shown, GameObject.Find(OPTIONS + panels[i]) != null);
				Assert.Equal(i == shown ? "ON" : "OFF", Toggle("UIButtonLayer/" + tabs[i]).StateName);
			}
			Assert.Equal(titles[shown], Label("UICommonLayer/UITextLayer/UITitleText"));
		}
		Assert.False(PopUpController.INSTANCE.IsPopupActive());
	}

	[Fact]
	public void EachGameSettingIsSavedAndShownAgainWhenTheScreenReopens()
	{
		Open();
		string[] options = { "UIOptionsLayer/UICameraMid", "UIOptionsLayer/UIDifficultyMid", "UIOptionsLayer/UISensitivityMid",
			"UIOptionsLayer/UIStabilizationMid", "UIOptionsLayer/UISteeringMid", "UIOptionsLayer/UIUnitsMid",
			"UILeaderboardsLayer/UIAutoSubmitMid", "UILeaderboardsLayer/UILeaderboardDefaultMid" };
		// The defaults of a fresh profile, read before any tap.
		Assert.Equal(new[] { "FIRST_PERSON", "MEDIUM", "NORMAL", "ENABLED", "ACCELEROMETER", "KPH", "DISABLED", "LOCAL" },
			options.Select(o => Label("GAME_SETTINGS/" + o)));

		// One tap steps each option once, e.g. the camera from FIRST_PERSON to LOW and the
		// difficulty from MEDIUM to HARD.
		foreach (string option in options)
		{
			Fresh.Tap(option);
		}
		Assert.Equal(eCameraMode.Low, GAME_SETTINGS.CameraMode);
		Assert.Equal(eGameDifficulty.hard, GAME_SETTINGS.GameDifficulty);
		Assert.Equal(eSensitivitySettings.high, GAME_SETTINGS.SensitivitySettings);
		Assert.Equal(eActiveState.disabled, GAME_SETTINGS.StabilityState);
		Assert.Equal(eSteeringType.virtual_wheel, GAME_SETTINGS.SteeringType);
		// Changing the steering type also sets ResetUILayout to 1.
		Assert.Equal(1, GAME_SETTINGS.ResetUILayout);
		Assert.Equal(eSpeedUnit.mph, GAME_SETTINGS.UnitType);
		Assert.Equal(eActiveState.enabled, GAME_SETTINGS.LBAutoMode);
		Assert.Equal(eLBType.online, GAME_SETTINGS.LBDefaultMode);

		Fresh.Tap("UILeftArrowBtn");
		Fresh.RunUntil(() => Application.loadedLevelName == ksConstManager.MAIN_MENU, 3);
		// A few frames for the menu to settle before the Options button is tapped again.
		EngineHost.Frames(5);
		OpenFromMenu();
		// The rebuilt screen reads the saved values, not the defaults.
		Assert.Equal(new[] { "LOW", "HARD", "HIGH", "DISABLED", "VIRTUAL_WHEEL", "MPH", "ENABLED", "ONLINE" },
			options.Select(o => Label("GAME_SETTINGS/" + o)));
	}

	[Fact]
	public void VolumesAreSavedOnReleaseTheMusicFollowsAndTheSoundSwitchesToggle()
	{
		Open();
		Fresh.Tap("UIAudioBtn");
		// The own-music button goes each time the audio panel opens.
		Assert.Null(GameObject.Find(OPTIONS + "AUDIO_SETTINGS/UIAudioLayer/UIUseOwnMusicBtn"));
		// Single asserts exactly one playing source carries the ui_music clip.
		AudioSource music = UISoundController.Instance.GetComponents<AudioSource>().Single(s => s.isPlaying && s.clip.name == "ui_music");

		Assert.True(UIManager.SetSliderValue("UIMusicSlider", 0.3f));
		Assert.True(UIManager.SetSliderValue("UIEngineSoundSlider", 0.05f));
		Assert.True(UIManager.SetSliderValue("UISoundFXSlider", 0.8f));
		Assert.Equal(0.3f, GAME_SETTINGS.MusicVolume);
		// The music plays at the slider value times 0.6: 0.3 gives 0.18, compared to three
		// decimals.
		Assert.Equal(0.3f * 0.6f, music.volume, 3);
		// A slider value of 0.05 is stored as 0.
		Assert.Equal(0f, GAME_SETTINGS.EngineFxValue);
		Assert.Equal(0.8f, GAME_SETTINGS.SoundFxVolume);

		Fresh.Tap("UIBOVSoundOpt");
		Fresh.Tap("UICrowdOpt");
		Assert.Equal(eActiveState.off, GAME_SETTINGS.BOVSound);
		Assert.Equal(eActiveState.off, GAME_SETTINGS.CrowSound);
		Fresh.Tap("UICrowdOpt");
		// A second tap toggles the crowd sound back on, and its label follows.
		Assert.Equal(eActiveState.on, GAME_SETTINGS.CrowSound);
		Assert.Equal("ENABLED", Label("AUDIO_SETTINGS/UIAudioLayer/UICrowdOpt"));
	}

	[Fact]
	public void ANameIsValidatedAndSavedThroughTheInputDialog()
	{
		Open();
		// Named PLAYER so the typed "player" below differs only in case from the saved name.
		GameManager.Instance.Player.Name = "PLAYER";
		Fresh.Tap("UIGameProfilesBtn");

		// A name that is not the player's own starts the field empty, and is refused.
		Fresh.Tap("UINameBtn");
		Enter("player");
		// The refusal leaves a popup open and the name unchanged; the close button below dismisses
		// it.
		Assert.True(PopUpController.INSTANCE.IsPopupActive());
		Assert.Equal("PLAYER", GameManager.Instance.Player.Name);
		Fresh.Tap("UICloseBtn");

		Fresh.Tap("UINameBtn");
		Enter("driftkingofhills");
		Assert.False(PopUpController.INSTANCE.IsPopupActive());
		// The 16 typed letters are cut to the first 12 and upper-cased: driftkingofhills becomes
		// DRIFTKINGOFH.
		Assert.Equal("DRIFTKINGOFH", GameManager.Instance.Player.Name);
		Assert.Equal("DRIFTKINGOFH", Label("PROFILE_MANAGER/UIEditProfileLayer/UITextLayer/UINameText"));
		Assert.Equal("DRIFTKINGOFH", Label("UICommonLayer/UITextLayer/PROFILE_INFO/UITextNameValue"));

		// The saved name starts the field: Backspace deletes it, and only the keyboard takes the keys.
		Fresh.Tap("UINameBtn");
		// Twelve Backspaces clear the 12-letter saved name before "king" is typed.
		Enter(new string('\b', 12) + "king");
		Assert.Equal("KING", GameManager.Instance.Player.Name);
		// Backspace is also the back key; staying in game_options shows the keyboard consumed it.
		Assert.Equal("game_options", Application.loadedLevelName);
	}

	[Fact]
	public void AnEmailIsValidatedSavedAndSentToTheEmailServer()
	{
		Open();
		Fresh.Tap("UIGameProfilesBtn");
		Fresh.Tap("UIEmailBtn");
		Enter("drift");
		// An invalid address is neither saved nor sent to the server.
		Assert.Equal("", GameManager.Instance.Player.Email);
		Assert.Empty(WebServer.EmailRecords);

		// The invalid address's popup offers to enter it again.
		Fresh.Tap("UIRightBtn");
		Enter("drift.king@example.com");
		Assert.Equal("drift.king@example.com", GameManager.Instance.Player.Email);
		// Stored as typed, but shown upper-cased in the profile label.
		Assert.Equal("DRIFT.KING@EXAMPLE.COM", Label("PROFILE_MANAGER/UIEditProfileLayer/UITextLayer/UIEmailAddText"));

		// The record's fields are separated by '#': device id, address, an empty field, then the
		// MD5 of the id joined with the server hash key.
		string[] record = WebServer.EmailRecords.Single().Split('#');
		string uuid = GameUtil.GetUUID();
		Assert.Equal(new[] { uuid, "drift.king@example.com", "", Encription.Md5Sum(uuid + ksKeyManager.SERVER_HASH_KEY) }, record.Take(4));
	}

	[Fact]
	public void SocialSignInIsRefusedTheProgressShowsAndRestoreFindsNothing()
	{
		Fresh.Launch();
		GAME_SETTINGS.ShowSettingsTip = 1;
		Fresh.StartToMainMenu();
		GameManager.Instance.Player.Money = 1234567;
		OpenFromMenu();
		Fresh.Tap("UIGameProfilesBtn");
		// Money is shown with a dollar sign and thousands separators; a fresh profile has 0 of 11
		// tracks and 0 of 36 upgrades.
		Assert.Equal("$1,234,567", Label(PROGRESS + "2_CASH/VALUE"));
		Assert.Equal("0/11", Label(PROGRESS + "5_TRACK_UNLOCKED/VALUE"));
		Assert.Equal("0/36", Label(PROGRESS + "7_UPGRADES/VALUE"));

		Assert.Contains("RRFacebook: sign-in refused", Fresh.Logged(() => Fresh.Tap("UIFacebookBtn")));
		Assert.Contains("RRTwitter: sign-in refused", Fresh.Logged(() => Fresh.Tap("UITwitterBtn")));
		Assert.Equal("text_not_connected", Label("PROFILE_MANAGER/UIEditProfileLayer/UITextLayer/UIFBStatusText"));
		Assert.Equal("text_not_connected", Label("PROFILE_MANAGER/UIEditProfileLayer/UITextLayer/UITWStatusText"));

		Assert.Contains("RRIAP: restore", Fresh.Logged(() => Fresh.Tap("UIRestoreBtn")));
		Assert.False(PopUpController.INSTANCE.IsPopupActive());
		// Tap asserts the tap took, so this second tap proves restore released the input lock.
		Fresh.Tap("UIRestoreBtn"); // the input lock is released again
	}

	[Fact]
	public void ResetAfterAConfirmStartsTheProfileAgainKeepingNameAndLanguage()
	{
		RRGameSettingsController screen = Open();
		GameManager.Instance.Player.Money = 99999;
		GameManager.Instance.Player.Name = "DRIFTER";
		Fresh.Tap("UILanguageBtn");
		Fresh.Tap("FR");
		// Choosing a new language destroys the screen, which then compares equal to null; Shown
		// waits for its rebuilt successor.
		Fresh.RunUntil(() => screen == null, 3);
		Shown();
		Fresh.Tap("UIGameSettingsBtn");
		// Moves the camera off its FIRST_PERSON default so the reset can be seen restoring it.
		Fresh.Tap("UIOptionsLayer/UICameraMid");

		Fresh.Tap("UIGameProfilesBtn");
		Fresh.Tap("UIResetBtn");
		// The reset only asks first; nothing changes until the right button confirms.
		Assert.Equal(99999, GameManager.Instance.Player.Money);
		Fresh.Tap("UIRightBtn");
		// Money goes back to 5000 and the camera to its default, while the name and language
		// survive.
		Assert.Equal(5000, GameManager.Instance.Player.Money);
		Assert.Equal("$5,000", Label(PROGRESS + "2_CASH/VALUE"));
		Assert.Equal("DRIFTER", GameManager.Instance.Player.Name);
		Assert.Equal(LanguageCode.fr, GAME_SETTINGS.Language);
		Assert.Equal(eCameraMode.first_person, GAME_SETTINGS.CameraMode);

		// The options built again show each value once: the camera still steps through its four.
		Fresh.Tap("UIGameSettingsBtn");
		Fresh.Tap("UICloseBtn"); // the settings tip, shown again after the reset
		foreach (string mode in new[] { "LOW", "MEDIUM", "HIGH", "FIRST_PERSON" })
		{
			Fresh.Tap("UIOptionsLayer/UICameraMid");
			Assert.Equal(mode, Label("GAME_SETTINGS/UIOptionsLayer/UICameraMid"));
			// The enum name upper-cased matches the label, e.g. first_person gives FIRST_PERSON.
			Assert.Equal(mode, GAME_SETTINGS.CameraMode.ToString().ToUpper());
		}
	}

	[Fact]
	public void ChoosingALanguageSavesItAndRebuildsTheScreenInIt()
	{
		RRGameSettingsController screen = Open();
		// Set to mph here so the switch to Japanese can be seen resetting the units to kph.
		GAME_SETTINGS.UnitType = eSpeedUnit.mph;
		Fresh.Tap("UILanguageBtn");
		Assert.Equal("ON", Toggle("LANGUAGE_SELECT/EN").StateName);

		// The language in use again changes nothing.
		Fresh.Tap("EN");
		EngineHost.Frames(3);
		// Same instance: tapping the language already in use does not rebuild the screen.
		Assert.Same(screen, Object.FindObjectOfType<RRGameSettingsController>());

		Fresh.Tap("JA");
		Fresh.RunUntil(() => screen == null, 3);
		Shown();
		Assert.Equal(LanguageCode.ja, GAME_SETTINGS.Language);
		Assert.Equal(LanguageCode.ja, Language.CurrentLanguage());
		Assert.Equal(eSpeedUnit.kph, GAME_SETTINGS.UnitType);
		// Back on the language tab, JA lit; the title in the size and place set for Japanese.
		Assert.Equal("text_language_selection", Label("UICommonLayer/UITextLayer/UITitleText"));
		Assert.Equal("ON", Toggle("LANGUAGE_SELECT/JA").StateName);
		Assert.NotEqual("ON", Toggle("LANGUAGE_SELECT/EN").StateName);
		GameObject title = GameObject.Find(OPTIONS + "UICommonLayer/UITextLayer/UITitleText");
		Assert.Equal(40, title.GetComponent<TextMesh>().fontSize);
		// Japanese moves the title to font size 40 at y -1.
		Assert.Equal(-1f, title.transform.position.y);
	}

	[Fact]
	public void HowToPlayOpensTheTutorialTheLinksGoToTheDeviceAndBackReturnsToTheMenu()
	{
		Open();
		Fresh.Tap("UITermsBtn");
		// The terms link is handed to the device only after the popup's confirm button.
		Assert.Contains("Application.OpenURL: http://en.gamestudio.example/terms/", Fresh.Logged(() => Fresh.Tap("UIRightBtn")));
		Fresh.Tap("UIOurGamesBtn");
		Assert.Contains("Application.OpenURL: " + RRPlugin.RRCONST.RRPanelURL, Fresh.Logged(() => Fresh.Tap("UIRightBtn")));

		Fresh.Tap("UILeftArrowBtn");
		Fresh.RunUntil(() => Application.loadedLevelName == ksConstManager.MAIN_MENU, 3);
		EngineHost.Frames(5);
		OpenFromMenu();
		Fresh.Tap("UIHowToPlayBtn");
		// How to play asks first; confirming loads the tutorial in tutorial play mode.
		Fresh.Tap("UIRightBtn");
		// The tutorial's slides (TutorialTests go through them to the drive).
		Fresh.WaitForScreen<RRTutorialController>("tutorial");
		Assert.Equal(ePlayMode.playmode_tutorial, GameManager.Instance.PlayMode);
	}
}
