/*
 * Downloads a URL with Unity's WWW on a throwaway GameObject and passes the result to a callback.
 * run creates the object and records start_time. Start waits for the download, logs any error,
 * calls the callback and destroys the object. Update instead passes null and destroys it once more
 * than timeout milliseconds have passed since start_time.
 */
using System;
using UnityEngine;
using System.Collections;

public class ActionFromUrl : MonoBehaviour
{
    public string url = string.Empty;
    public System.Action<WWW> action;
    public int start_time = -1;
    /// <summary>
    /// Milliseconds, compared in Update with the time elapsed since start_time.
    /// </summary>
    public int timeout = 50000;

    IEnumerator Start()
    {
        WWW www = new WWW(url);
        yield return www;
        if (www.error != null)
        {
            Debug.Log(www.error);
        }
        if (action != null)
        {
            action(www);
        }

        Destroy(gameObject);
    }


    void Update()
    {
        if (TimeUtils.elapsed_in_milliseconds(start_time) > timeout)
        {
            // timeout
            if (action != null)
            {
                action(null);
            }
            Destroy(gameObject);
        }

    }

    public static void run(string url, System.Action<WWW> action)
    {
        GameObject root = new GameObject("ActionFromUrl");
        ActionFromUrl afu = root.AddComponent<ActionFromUrl>();
        afu.url = url;
        afu.action = action;
        afu.start_time = TimeUtils.now_in_milliseconds();
    }
}
