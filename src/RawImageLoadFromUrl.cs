/*
 * Added to a RawImage's object, it downloads url once when Start runs, sets the image's texture on
 * success, then runs action and action_rawimage.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class RawImageLoadFromUrl : MonoBehaviour
{
    public string url = string.Empty;
    public System.Action action;
    public System.Action<RawImage> action_rawimage;

    IEnumerator Start()
    {
        WWW www = new WWW(url);
        yield return www;
        RawImage rawimage = GetComponent<RawImage>();
        // A failed load keeps the texture the image had; the actions run either way.
        if (www.error != null)
        {
            Debug.Log(www.error);
        }
        else if (rawimage != null)
        {
            rawimage.texture = www.texture;
        }

        if (action != null)
        {
            action();
        }
        // action_rawimage gets null when the object has no RawImage.
        if (action_rawimage != null)
        {
            action_rawimage(rawimage);
        }
        // Only this component is destroyed; the object and its image stay.
        Destroy(this);
    }
}
