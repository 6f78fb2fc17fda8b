/*
 * Starts an AudioClipLoadFromUrl on the source's GameObject with only the plain callback, so the
 * loaded clip is not passed on.
 */
using UnityEngine;


public static class AudioSourceExtension
{
    public static void load_from_url(this AudioSource audio_source, string url, System.Action action = null)
    {
        AudioClipLoadFromUrl loader = audio_source.gameObject.AddComponent<AudioClipLoadFromUrl>();
        loader.url = url;
        loader.action = action;
    }
}
