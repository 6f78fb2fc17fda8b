/*
 * Downloads audio with WWW on the component's GameObject. It then calls the plain callback and
 * passes the object's AudioSource with the clip to the second callback. Afterward only this
 * component is removed; the GameObject stays.
 */
using System;
using UnityEngine;
using System.Collections;

public class AudioClipLoadFromUrl : MonoBehaviour
{
    public string url = string.Empty;
    public System.Action action;
    public System.Action<AudioSource, AudioClip> action_audiosource;

    IEnumerator Start()
    {
        WWW www = new WWW(url);
        yield return www;
        // GetComponent yields null when the object has no AudioSource, and that null is passed on
        // as is.
        AudioSource audio_source = GetComponent<AudioSource>();

        if (action != null)
        {
            action();
        }

        if (action_audiosource != null)
        {
            // A failed download hands on no clip.
            action_audiosource(audio_source, www.error == null ? www.GetAudioClip() : null);
        }
        Destroy(this);
    }
}
