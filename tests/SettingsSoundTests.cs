using System.Linq;
using UnityEngine;
using Xunit;

public class SettingsSoundTests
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
}
