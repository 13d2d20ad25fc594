/*
 * The game's sound player, one for the whole run (see RRSingleton). Sound effects are looked up
 * by id in AudioPaths and played on a few rotating sources at SfxVolume; music plays on
 * m_musicAudioSource at MusicVolume from MusicRoot: the menu track, any named track, or the in-game
 * tracks in turn (OnGameMusicChange hears of each new one). No music of ours plays while the
 * player's own music does, and the in-game tracks do not move on while the game is paused.
 * Clips load through Resources and are kept once loaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RRPlugin.RRPattern;

namespace RRPlugin.RRAudio
{
    public abstract class RRSoundController<TEnum, TSelf> : RRSingleton<TSelf> where TSelf : RRSoundController<TEnum, TSelf>
    {
        private const int SFX_SOURCE_COUNT = 4;
        private const float MUSIC_FADE_TIME = 0.5f;

        protected abstract string UIMusicTrack { get; }
        protected abstract string MusicRoot { get; }
        protected abstract bool IsOwnMusicPlaying { get; }
        protected abstract Dictionary<TEnum, string> AudioPaths { get; }
        protected abstract List<string> GameMusicTracks { get; }
        protected abstract float SfxVolume { get; }
        protected abstract float MusicVolume { get; }
        protected abstract bool IsGamePaused { get; }

        /// <summary>
        /// Called with the track name whenever PlayGameMusic or the end of a track starts another
        /// in-game track.
        /// </summary>
        public Action<string> OnGameMusicChange;

        protected AudioSource m_musicAudioSource;

        private AudioSource[] m_sfxAudioSources;
        private int m_nextSfxSource = 0;
        private readonly Dictionary<string, AudioClip> m_clips = new Dictionary<string, AudioClip>();

        private string m_currentTrack = string.Empty;
        private bool m_isGameMusic = false;
        private bool m_isMusicPaused = false;
        private int m_gameTrackIndex = -1;

        // Fade-out in progress: unscaled end time (negative when none) and whether it ends in a pause.
        private float m_fadeEndTime = -1f;
        private bool m_fadeToPause = false;

        protected override void Awake()
        {
            base.Awake();
            if (Instance != this)
            {
                return;
            }

            m_musicAudioSource = gameObject.AddComponent<AudioSource>();
            m_musicAudioSource.loop = true;

            m_sfxAudioSources = new AudioSource[SFX_SOURCE_COUNT];
            for (int i = 0; i < SFX_SOURCE_COUNT; i++)
            {
                m_sfxAudioSources[i] = gameObject.AddComponent<AudioSource>();
            }
        }

        protected virtual void Update()
        {
            if (Instance != this)
            {
                return;
            }

            if (m_fadeEndTime >= 0f)
            {
                float timeLeft = m_fadeEndTime - Time.unscaledTime;
                if (timeLeft <= 0f)
                {
                    EndMusic(m_fadeToPause);
                }
                else
                {
                    m_musicAudioSource.volume = MusicVolume * timeLeft / MUSIC_FADE_TIME;
                }
            }

            if (IsOwnMusicPlaying)
            {
                if (m_musicAudioSource.isPlaying)
                {
                    StopMusic();
                }
            }
            else if (m_isGameMusic && !m_isMusicPaused && !IsGamePaused && !m_musicAudioSource.isPlaying)
            {
                // The in-game track has ended: the next one follows.
                PlayGameMusic(true, false);
            }
        }

        /// <summary>
        /// Ids without a path (such as a NONE entry) play nothing.
        /// </summary>
        public void PlaySoundById(TEnum aId)
        {
            string path;
            if (!AudioPaths.TryGetValue(aId, out path))
            {
                return;
            }

            AudioSource source = m_sfxAudioSources[m_nextSfxSource];
            m_nextSfxSource = (m_nextSfxSource + 1) % m_sfxAudioSources.Length;

            source.clip = LoadClip(path);
            source.volume = SfxVolume;
            source.Play();
        }

        /// <summary>
        /// Keeps the menu track going (or resumes it) when it is already the current one, unless
        /// aRestart asks to start it over.
        /// </summary>
        public void PlayUIMusic(bool aRestart = false)
        {
            m_isGameMusic = false;
            PlayTrack(UIMusicTrack, true, aRestart);
        }

        public void PlayMusic(string aTrack, bool aLoop)
        {
            m_isGameMusic = false;
            PlayTrack(aTrack, aLoop, true);
        }

        /// <summary>
        /// Returns the in-game track that plays, or an empty string when none does (the player's
        /// own music, or no tracks). aResume continues a paused in-game track; otherwise a running
        /// one is kept unless aNextTrack asks for the next. A newly started track is announced
        /// through OnGameMusicChange.
        /// </summary>
        public string PlayGameMusic(bool aNextTrack, bool aResume)
        {
            if (IsOwnMusicPlaying || GameMusicTracks.Count == 0)
            {
                StopMusic();
                return string.Empty;
            }

            if (m_isGameMusic && (aResume || (!aNextTrack && m_musicAudioSource.isPlaying)))
            {
                PlayTrack(m_currentTrack, false, false);
                return m_currentTrack;
            }

            m_gameTrackIndex = (m_gameTrackIndex + 1) % GameMusicTracks.Count;
            m_isGameMusic = true;
            PlayTrack(GameMusicTracks[m_gameTrackIndex], false, true);

            if (OnGameMusicChange != null)
            {
                OnGameMusicChange(m_currentTrack);
            }
            return m_currentTrack;
        }

        public void StopMusic(bool aFadeOut = false)
        {
            if (aFadeOut)
            {
                BeginFadeOut(false);
            }
            else
            {
                EndMusic(false);
            }
        }

        public void PauseMusic(bool aFadeOut)
        {
            if (aFadeOut)
            {
                BeginFadeOut(true);
            }
            else
            {
                EndMusic(true);
            }
        }

        /// <summary>
        /// Applies the current MusicVolume to the music, or silences it while aSilent is true.
        /// </summary>
        public void AdjustUIMusicVolume(bool aSilent)
        {
            if (m_fadeEndTime < 0f)
            {
                m_musicAudioSource.volume = aSilent ? 0f : MusicVolume;
            }
        }

        private void PlayTrack(string aTrack, bool aLoop, bool aRestart)
        {
            m_fadeEndTime = -1f;

            if (IsOwnMusicPlaying)
            {
                EndMusic(false);
                return;
            }

            m_isMusicPaused = false;
            m_musicAudioSource.volume = MusicVolume;

            if (!aRestart && aTrack == m_currentTrack && m_musicAudioSource.clip != null)
            {
                m_musicAudioSource.ResumeAudio();
                return;
            }

            m_musicAudioSource.Stop();
            m_musicAudioSource.clip = LoadClip(MusicRoot + aTrack);
            m_musicAudioSource.loop = aLoop;
            m_musicAudioSource.Play();
            m_currentTrack = aTrack;
        }

        private void BeginFadeOut(bool aPause)
        {
            if (m_musicAudioSource.isPlaying)
            {
                m_fadeEndTime = Time.unscaledTime + MUSIC_FADE_TIME;
                m_fadeToPause = aPause;
            }
            else
            {
                EndMusic(aPause);
            }
        }

        /// <summary>
        /// A pause keeps the clip so that it can resume; a stop clears it and forgets the track.
        /// </summary>
        private void EndMusic(bool aPause)
        {
            m_fadeEndTime = -1f;

            if (aPause)
            {
                m_musicAudioSource.PauseAudio();
                m_isMusicPaused = true;
            }
            else
            {
                m_musicAudioSource.Stop();
                m_musicAudioSource.clip = null;
                m_currentTrack = string.Empty;
                m_isGameMusic = false;
                m_isMusicPaused = false;
            }
            m_musicAudioSource.volume = MusicVolume;
        }

        private AudioClip LoadClip(string aPath)
        {
            AudioClip clip;
            if (!m_clips.TryGetValue(aPath, out clip) || clip == null)
            {
                clip = Resources.Load(aPath, typeof(AudioClip)) as AudioClip;
                m_clips[aPath] = clip;
            }
            return clip;
        }
    }
}
