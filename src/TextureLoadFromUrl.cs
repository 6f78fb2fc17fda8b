using System;
using UnityEngine;
using System.Collections;

public class TextureLoadFromUrl : MonoBehaviour
{
    public string url = string.Empty;
    public System.Action<GameObject> action_gameobject;

    IEnumerator Start()
    {
        WWW www = new WWW(url);
        yield return www;
        // A failed load keeps the texture the material had; the action runs either way.
        if (www.error != null)
        {
            Debug.Log(www.error);
        }
        else
        {
            GetComponent<Renderer>().material.mainTexture = www.texture;
        }

        if (action_gameobject != null)
        {
            action_gameobject(gameObject);
        }
        Destroy(this);
    }
}
