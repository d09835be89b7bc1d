/*
 * Plays an AudioSource, optionally swapping the clip and setting a clamped volume.
 */
using UnityEngine;

public static class AudioSourceExtensions
{
    /// <summary>
    /// AudioClipとVolumeを指定して再生する
    /// </summary>
    /// <param name="audioSource"></param>
    /// <param name="audioClip"></param>
    /// <param name="volume"></param>
    public static void Play(this AudioSource audioSource, AudioClip audioClip = null, float volume = 1.0f)
    {
        if( audioClip != null ) audioSource.clip = audioClip;
        // Clamped to 0..1, so 1.5 plays at 1; a null clip keeps the existing clip.
        audioSource.volume = Mathf.Clamp01(volume);
        audioSource.Play();
    }
}
