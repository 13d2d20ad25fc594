/*
 * Pause and resume for an AudioSource. Resuming plays the source's clip again only when it has
 * one and is not already playing; a stopped source whose clip was cleared stays silent.
 */
using UnityEngine;

public static class AudioSourceExtensions
{
    public static void PauseAudio(this AudioSource aSource)
    {
        if (aSource != null && aSource.isPlaying)
        {
            aSource.Pause();
        }
    }

    public static void ResumeAudio(this AudioSource aSource)
    {
        if (aSource != null && aSource.clip != null && !aSource.isPlaying)
        {
            aSource.Play();
        }
    }
}
