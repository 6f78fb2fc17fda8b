/*
 * Resolves a list of URLs to cache files and feeds them to one target: a GameObject element, a
 * RawImage or an AudioSource. apply reuses ready entries from the shared cache manager and creates
 * new CacheFiles for the rest. When online and the last entry needs downloading, it starts
 * download, which fetches the list in order, one file at a time. Update applies each file as soon
 * as it is ready; once the last one is ready it applies that one and removes the component, so the
 * last URL is applied last.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections.Generic;
using System;

public class CacheFileLoader : MonoBehaviour
{
    public List<string> urls = new List<string>();
    public List<CacheFile> cache_files = new List<CacheFile>();
    public GameObject target_gameobject;
    public RawImage target_rawimage;
    public AudioSource target_audiosource;
    public string target_element = string.Empty;
    public System.Action<GameObject> action_gameobject;
    public System.Action<RawImage> action_rawimage;
    public System.Action<AudioSource, AudioClip> action_audiosource;
    public int index = 0;
    bool last_assignment_started = false;
    bool assignment_completed = false;

    public CacheFileLoader()
    {


    }

    /// <summary>
    /// urls must not be empty, because Last() on an empty list throws here and in every Update.
    /// Only the last entry decides whether downloading starts, so if it is already cached, earlier
    /// missing files are not fetched.
    /// </summary>
    public void apply()
    {
        cache_files.Clear();
        foreach (var url in urls)
        {
            // LastOrDefault picks the most recently added entry when the manager holds several for
            // one URL.
            CacheFile cfile = Core.get_instance().cache_file_manager.cache_files.LastOrDefault(c => c.url == url);
            if (cfile == null || cfile.require_download())
            {
                cache_files.Add(new CacheFile(url));
            }
            else
            {
                // The flag is cleared so Update can apply this shared entry again, to this
                // loader's target.
                cfile.reset_texture_assginment();
                cache_files.Add(cfile);
            }
        }
        if (Core.get_instance().cache_file_manager.is_online())
        {
            if (cache_files.Last().require_download())
            {
                download();
            }
        }
    }

    public bool cached_all()
    {
        bool avail = true;
        foreach (CacheFile cfile in cache_files)
        {
            if (cfile.require_download())
            {
                avail = false;
            }
        }

        return avail;
    }

    // recursive
    public void download()
    {
        if (cache_files.Count > index)
        {
            CacheFile download_file = cache_files[index];
            if (download_file.require_download())
            {
                download_file.download().ContinueWith((t) =>
                {

                    if (download_file.is_ready_to_use)
                    {
                        Debug.Log("download completed:" + download_file.url);
                        download_file.is_ready_to_use = true;
                        Core.get_instance().cache_file_manager.add(download_file);
                    }
                    index++;
                    download();

                });
            }
            else
            {
                index++;
                download();
            }
        }
    }

    void Update()
    {
        // When the final file is ready, it is applied once, guarded by last_assignment_started,
        // and the component removes itself.
        if (!cache_files.Last().require_download())
        {
            if (!last_assignment_started)
            {
                last_assignment_started = true;
                if (target_gameobject != null)
                {
                    cache_files.Last().apply(target_gameobject, target_element, action_gameobject);
                }
                if (target_rawimage != null)
                {
                    cache_files.Last().apply(target_rawimage, action_rawimage);
                }
                if (target_audiosource != null)
                {
                    cache_files.Last().apply(target_audiosource, action_audiosource);
                }
                Destroy(this);
            }
        }
        else
        {
            // Destroy takes effect only after this frame's Update, so the loop below still runs
            // once after going offline.
            if (!Core.get_instance().cache_file_manager.is_online())
            {
                Destroy(this);
            }
            // Files that finish before the last one are applied as they arrive; each file's
            // assignment flag keeps it from being applied twice.
            foreach (CacheFile cfile in cache_files)
            {
                if (cfile.is_ready_to_use && !cfile.is_texture_assignment_started())
                {
                    if (target_gameobject != null)
                    {
                        cfile.apply(target_gameobject, target_element, action_gameobject);
                    }
                    if (target_rawimage != null)
                    {
                        cfile.apply(target_rawimage, action_rawimage);
                    }
                    if (target_audiosource != null)
                    {
                        cfile.apply(target_audiosource, action_audiosource);
                    }
                }
            }
        }

    }

    private void is_best_resolution_available()
    {

    }
}
