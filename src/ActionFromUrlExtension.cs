/*
 * Attaches an ActionFromUrl download to an existing GameObject; the whole object is destroyed when
 * the download or its timeout finishes.
 */
using UnityEngine;

public static class ActionFromUrlExtension
{
    public static void action_from_url(this GameObject go, string url, System.Action<WWW> action)
    {
        ActionFromUrl ac = go.AddComponent<ActionFromUrl>();
        ac.url    = url;
        ac.action = action;
        ac.start_time = TimeUtils.now_in_milliseconds();
    }
}
