/*
 * Adds a new CacheFileLoader component to the target's object on every call, so repeated calls add
 * more loaders rather than reusing one. Each overload fills only the target and callback fields of
 * its kind: a GameObject with an element name, a RawImage, or an AudioSource. The shared apply
 * then stores the URL list and starts the loader, so the loader's fields are set before it runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Loads the last of urls into a target through the cache (earlier urls, e.g. a preview, show
/// while it downloads); see CacheFileLoader.
/// </summary>
public static class CacheFileLoaderExtension
{
    public static void load_from_urls_with_cache(this GameObject target, string element, List<string> urls, Action<GameObject> action)
    {
        CacheFileLoader loader = target.AddComponent<CacheFileLoader>();
        loader.target_gameobject = target;
        loader.target_element = element;
        loader.action_gameobject = action;
        apply(loader, urls);
    }

    public static void load_from_urls_with_cache(this RawImage target, List<string> urls, Action<RawImage> action)
    {
        CacheFileLoader loader = target.gameObject.AddComponent<CacheFileLoader>();
        loader.target_rawimage = target;
        loader.action_rawimage = action;
        apply(loader, urls);
    }

    public static void load_from_urls_with_cache(this AudioSource target, List<string> urls, Action<AudioSource, AudioClip> action)
    {
        CacheFileLoader loader = target.gameObject.AddComponent<CacheFileLoader>();
        loader.target_audiosource = target;
        loader.action_audiosource = action;
        apply(loader, urls);
    }

    /// <summary>
    /// The URLs are stored before loader.apply, which reads them.
    /// </summary>
    static void apply(CacheFileLoader loader, List<string> urls)
    {
        loader.urls = urls;
        loader.apply();
    }
}
