/*
 * Holds a process-wide ad list loaded from a remote JSON document. update() fetches the list URL,
 * then either fills instance from the response or, on any failure, installs an empty list.
 * is_ready() turns true once either path has run. get_ad() dereferences instance, so it needs
 * is_ready() to be true first.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using simple_json;

public class ElravexAdManager
{
    /// <summary>
    /// The ad list is read from the settings' ad list URL (Core.ad_list_url); force_finish() covers
    /// a failed or empty load.
    /// </summary>
    static string advertisement_url { get { return Core.get_instance().ad_list_url; } }
    public List<ElravexAd> advertisements;

    public static ElravexAdManager instance;

    #region Initialize

    public static void update()
    {
        ActionFromUrl.run(
            advertisement_url,
            (action) =>
            {
                // Anything that is not a WWW, or a WWW that reports an error, counts as a failed
                // load.
                var w = action as UnityEngine.WWW;
                if (w == null || w.error != null)
                    force_finish();
                else
                    generate_instance(w.text);
            });
    }

    public static void force_finish()
    {
        // Leaves a non-null manager with an empty list, so is_ready() becomes true and get_ad()
        // returns null instead of throwing.
        instance = new ElravexAdManager();
        instance.advertisements = new List<ElravexAd>();
    }

    public static void generate_instance(string json_string)
    {
        try
        {
            // Any exception thrown while building the manager from the JSON falls back to the
            // empty list.
            instance = JsonFill.create<ElravexAdManager>(json_string);
        }
        catch (Exception)
        {
            force_finish();
        }
    }

    public static bool is_ready()
    {
        if (instance == null)
            return false;

        return true;
    }
    #endregion

    public static ElravexAd get_ad(string ad_key)
    {
        // Returns the first ad whose ad_key matches, or null when none does; with duplicate keys
        // the earliest entry wins.
        return instance.advertisements.FirstOrDefault(a => a.ad_key == ad_key);
    }
}
