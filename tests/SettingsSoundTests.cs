/*
 * Checks that the UI sound controller plays effects and music by id at the settings' volumes, and
 * that changing the music volume and muting act on the music source already playing.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SettingsSoundTests
{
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
		// The music source plays at 0.6 times the music setting: 0.5 gives 0.3, and 1 gives 0.6.
		Assert.Equal(0.5f * 0.6f, music.volume, 3);

		GAME_SETTINGS.MusicVolume = 1f;
		sound.AdjustMusicVolume();
		Assert.Equal(0.6f, music.volume, 3);
		sound.SetMute(true);
		Assert.False(music.isPlaying);
	}
}
