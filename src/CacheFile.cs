using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class CacheFile
{
    public string url;
    public string safename = string.Empty;
    public bool is_ready_to_use = false;
    bool is_texture_assignment_start = false;
    bool download_started = false;

    public CacheFile() { }

    public CacheFile(string url)
    {
        this.url     = url;
        this.safename = basename(); // must have extension
    }

    /// <summary>
    /// The continuation returns the finished download task, and Unwrap turns
    /// Task&lt;Task&lt;string&gt;&gt; back into Task&lt;string&gt;. Callers therefore get the
    /// download's own result or fault, but only after is_ready_to_use has been updated. A faulted
    /// download leaves is_ready_to_use unchanged.
    /// </summary>
    public Task<string> download()
    {
        download_started = true;
        Debug.Log("download: " + local_path());
        return HttpTask.download_async(url, local_path()).ContinueWith(t =>
        {
            if (t.Exception != null)
            {
                Debug.Log(t.Exception.ToString());
            }
            else
            {
                if (t.IsCompleted)
                {
                    if (is_exist())
                    {
                        is_ready_to_use = true;
                    }
                }
            }
            return t;
        }).Unwrap();


    }

    public string local_path()
    {
        return System.IO.Path.Combine(Core.get_instance().temporary_cache_path, safename);
    }

    public string local_url()
    {
        return "file://" + local_path();
    }

    /// <summary>
    /// Builds "directory_name.extension" from the last two URL segments. Example:
    /// .../media/abcdefghij0123456789_photo.jpg gives media_0123456789.jpg. A name the regex
    /// rejects is kept whole, so .../img/pic.png gives img_pic.png. A URL with fewer than two
    /// segments gives an empty name.
    /// </summary>
    private string basename()
    {
        // Encoded slashes become real ones before splitting, so they also separate segments; %20
        // and %2520 are removed from the two segments used.
        string[] url_items = url.Replace("%2F", "/").Split('/');
        if (url_items.Count() < 2) return string.Empty;
        string dirname_url_items = url_items[url_items.Count() - 2].Replace("%20", string.Empty).Replace("%2520", string.Empty);
        string filename_url_items = url_items[url_items.Count() - 1].Replace("%20", string.Empty).Replace("%2520", string.Empty);

        var filename_items = extract_file_name_items(filename_url_items);
        // The list is either empty (no match) or holds three items, so this test means the regex
        // did not match.
        if (filename_items.Count < 2)
        {
            return dirname_url_items + "_" + filename_url_items;
        }
        return dirname_url_items + "_" + filename_items[1] + "." + filename_items[2];

    }

    private List<string> extract_file_name_items(string file_name)
    {
        List<string> items = new List<string>();

        // Accepts names starting with two 10-character alphanumeric blocks followed by an
        // underscore; group 3 is the text after the last dot.
        Regex rex = new Regex(@"^([0-9a-zA-Z]{10})([0-9a-zA-Z]{10})_.+\.(.+)$");
        var matches = rex.Matches(file_name);
        if (matches.Count > 0) // always 1
        {
            var groups = matches[0].Groups;
            if (groups.Count > 3)
            {
                items.Add(groups[1].Value);
                items.Add(groups[2].Value);
                items.Add(groups[3].Value);
            }
        }

        return items;
    }
    private string get_random_character()
    {
        string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
        char c0 = chars[Mathf.FloorToInt(UnityEngine.Random.Range(0f, 1f) * chars.Count())];
        char c1 = chars[Mathf.FloorToInt(UnityEngine.Random.Range(0f, 1f) * chars.Count())];
        return new string(new char[2] { c0, c1 });
    }

    /// <summary>
    /// True until the file both exists on disk and has been marked ready by this instance's
    /// download, so a fresh CacheFile needs a download even when the file is already on disk.
    /// </summary>
    public bool require_download()
    {
        if (!is_exist() || !is_ready_to_use)
        {
            return true;
        }
        return false;
    }

    public bool is_exist()
    {
        if (System.IO.File.Exists(local_path()))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only "image" and "video" do anything; any other element leaves the object alone and never
    /// calls the callback. The image branch skips when a TextureLoadFromUrl is already attached, so
    /// repeated calls don't stack loaders. The video branch runs on every call and calls the
    /// callback right after handing off to VideoManager.
    /// </summary>
    public void apply(GameObject gameObject, string element, System.Action<GameObject> action_gameobject)
    {
        if (element == "image")
        {
            if (!gameObject.GetComponent<TextureLoadFromUrl>())
            {
                TextureLoadFromUrl loader = gameObject.AddComponent<TextureLoadFromUrl>();
                loader.url = local_url();
                loader.action_gameobject = action_gameobject;

                is_texture_assignment_start = true;
            }
        }
        else if (element == "video")
        {
            Debug.Log("local_url: " + local_url());
            VideoManager.get_instance().load_and_play(local_url(), true, true, gameObject, false, false);
            action_gameobject(gameObject);
        }
    }


    public void apply(RawImage rawimage, System.Action<RawImage> action_rawimage = null)
    {
        if (!rawimage.gameObject.GetComponent<RawImageLoadFromUrl>())
        {
            RawImageLoadFromUrl loader = rawimage.gameObject.AddComponent<RawImageLoadFromUrl>();
            loader.url = local_url();
            loader.action_rawimage = action_rawimage;

            is_texture_assignment_start = true;
        }
    }

    /// <summary>
    /// Sets the same flag as the texture paths, so the flag covers all three kinds of target.
    /// </summary>
    public void apply(AudioSource target, System.Action<AudioSource, AudioClip> action_audiosource = null)
    {
        if (!target.gameObject.GetComponent<AudioClipLoadFromUrl>())
        {
            AudioClipLoadFromUrl loader = target.gameObject.AddComponent<AudioClipLoadFromUrl>();
            loader.url = local_url();
            loader.action_audiosource = action_audiosource;

            is_texture_assignment_start = true;
        }
    }

    public bool is_texture_assignment_started()
    {
        return is_texture_assignment_start;
    }

    public void reset_texture_assginment()
    {
        is_texture_assignment_start = false;
    }

    public bool is_download_started()
    {
        return download_started;
    }

    public void cancel()
    {
        HttpTask.cancel(this.url);
    }
}
