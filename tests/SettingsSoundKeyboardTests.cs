using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SettingsSoundKeyboardTests
{
	[Fact]
	public void GameSettingsReadTheirDefaultsAndKeepWhatIsSaved()
	{
		string prefs = Fresh.Launch();
		Assert.Equal(eGameDifficulty.medium, GAME_SETTINGS.GameDifficulty);
		Assert.Equal(eSteeringType.TILT, GAME_SETTINGS.SteeringType);
		Assert.Equal(0.5f, GAME_SETTINGS.MusicVolume);
		Assert.Equal(eAppType.full, GAME_SETTINGS.AppType);
		Assert.Equal(eSpeedUnit.kph, GAME_SETTINGS.UnitType);

		GAME_SETTINGS.GameDifficulty = eGameDifficulty.hard;
		GAME_SETTINGS.SteeringType = eSteeringType.virtual_wheel;
		GAME_SETTINGS.MusicVolume = 0.2f;
		GAME_SETTINGS.Language = LanguageCode.en_US;
		PlayerPrefsExt.Save();

		Fresh.Relaunch(prefs);
		Assert.Equal(eGameDifficulty.hard, GAME_SETTINGS.GameDifficulty);
		Assert.Equal(eSteeringType.virtual_wheel, GAME_SETTINGS.SteeringType);
		Assert.Equal(0.2f, GAME_SETTINGS.MusicVolume);
		// With no unit saved, the unit follows the language.
		Assert.Equal(eSpeedUnit.mph, GAME_SETTINGS.UnitType);
	}

	[Fact]
	public void SoundsAndMusicPlayByIdWithTheSettingsVolumes()
	{
		Fresh.Launch();
		GAME_SETTINGS.SoundFxVolume = 0.8f;
		Fresh.StartTo("tutorial");
		UISoundController sound = UISoundController.Instance;

		sound.PlaySoundById(UISound.NAVIGATION_SOUND);
		AudioSource sfx = sound.GetComponents<AudioSource>().Single(s => s.isPlaying);
		Assert.Equal("ui_click_02", sfx.clip.name);
		Assert.Equal(0.8f, sfx.volume);

		sound.PlayUIMusic();
		AudioSource music = sound.GetComponents<AudioSource>().Single(s => s.isPlaying && s.clip.name == "ui_music");
		Assert.Equal(0.5f * 0.6f, music.volume, 3);

		GAME_SETTINGS.MusicVolume = 1f;
		sound.AdjustMusicVolume();
		Assert.Equal(0.6f, music.volume, 3);
		sound.SetMute(true);
		Assert.False(music.isPlaying);
	}

	[Fact]
	public void KeyboardKeysRaiseTheEventsThatTheScreensBind()
	{
		Fresh.Launch();
		Fresh.StartToMainMenu();
		List<string> events = new List<string>();
		RRInput.Instance.BindOkEvent(() => events.Add("ok"));
		RRInput.Instance.BindCancelEvent(() => events.Add("cancel"));
		RRInput.Instance.BindStartEvent(() => events.Add("start"));
		RRInput.Instance.BindNavigateEvent(d => events.Add(d.ToString()));

		foreach (KeyCode key in new[] { KeyCode.Return, KeyCode.Backspace, KeyCode.Escape, KeyCode.LeftArrow, KeyCode.DownArrow })
		{
			EngineHost.PressKey(key);
			EngineHost.Frames(3);
		}
		Assert.Equal(new[] { "ok", "cancel", "start", "Left", "Down" }, events);
	}

	[Fact]
	public void ArrowsMoveThePopupHighlightAndReturnAnswersIt()
	{
		Fresh.Launch();
		Fresh.StartToMainMenu();
		PopupTests.Caller caller = new GameObject("caller").AddComponent<PopupTests.Caller>();

		// The first arrow press wakes the keyboard as the active controller.
		EngineHost.PressKey(KeyCode.RightArrow);
		EngineHost.Frames(3);
		PopUpController.INSTANCE.ShowYesNoPopup("t", "b", caller, "OnYes", "OnNo");
		UIButton yes = GameObject.Find("POPUPS_1280(Clone)/UIRoot/UIButtonLayer/UIRightBtn").GetComponent<UIButton>();
		UIButton no = GameObject.Find("POPUPS_1280(Clone)/UIRoot/UIButtonLayer/UILeftBtn").GetComponent<UIButton>();
		Assert.Equal(UIButton.CONTROL_STATE.OVER, yes.controlState);

		EngineHost.PressKey(KeyCode.LeftArrow);
		EngineHost.Frames(3);
		Assert.Equal(UIButton.CONTROL_STATE.OVER, no.controlState);
		Assert.Equal(UIButton.CONTROL_STATE.NORMAL, yes.controlState);

		EngineHost.PressKey(KeyCode.Return);
		EngineHost.Seconds(0.5f);
		Assert.Equal(new[] { "no" }, caller.calls);
	}
}
