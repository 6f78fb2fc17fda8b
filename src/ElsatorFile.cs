using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using TBE;
using UnityEngine.UI;

public class ElsatorFile
{
  /// <summary>
  /// Shared by every instance and created at most once, by init_tb_audio_engine_object.
  /// </summary>
  public static GameObject tb_audio_engine_object = null;

  public string _id = string.Empty;
  public string hash = string.Empty;
  public string name = string.Empty;
  public string safe_name = string.Empty;
  public string contents_path = string.Empty;
  public string thumbnail_path = string.Empty;
  public string preview_path = string.Empty;
  public string element = string.Empty;
  public string extension = string.Empty;
  /// <summary>
  /// -1 stands for an unknown size; it fails the extraction threshold in is_should_be_extract and
  /// is copied as-is into CacheFileRequest.total.
  /// </summary>
  public int size = -1;
  public string file_type = string.Empty;
  public int last_modified = -1;
  /// <summary>
  /// Used only when streaming is true: it selects cache download of the original (assign_video,
  /// is_ready) over direct HLS streaming.
  /// </summary>
  public bool download = true;
  public bool streaming = false;

  public string parent = string.Empty;
  public string rendition_id = string.Empty;
  public int width;
  public int height;
  public int bitrate;
  public int duration;
  public string format;
  public string video_format;
  public string video_profile;

  /// <summary>
  /// Both fields are set only by a non-streaming assign_spatial_audio call; until then
  /// play_spatial_audio_ready and sync_spatial_audio do nothing.
  /// </summary>
  private GameObject spatial_audio_object;
  private TBSpatDecoder decoder;

  public string get_streaming_path(string rendition = "best", string external_path = "")
  {
    // Drops the extension, rewrites the storage host to the CDN host, swaps the content path
    // segment for the movie one, then appends a playlist name. For example, a contents_path ending
    // in "/a/clip.mp4" becomes ".../a/clip/", and "best" appends "hls_12M_2048-1536.m3u8".
    string ext = Path.GetExtension(this.contents_path);

    string streaming_path_base = to_cdn((ext == string.Empty ? this.contents_path : this.contents_path.Replace(ext, string.Empty)) + "/");
    streaming_path_base = streaming_path_base.Replace("dev-cdn.media.example/content", "dev-cdn.media.example/movie");
    streaming_path_base = streaming_path_base.Replace("cdn.media.example/content", "cdn.media.example/movie");
    string streaming_path = string.Empty;

    switch (rendition)
    {
    // "original" returns the file URL itself with only the host rewrite, not the playlist base.
    case "original":
      streaming_path = to_cdn(this.contents_path);
      break;
    case "best":
      streaming_path = streaming_path_base + "hls_12M_2048-1536.m3u8";
      break;
    case "safe":
      streaming_path = streaming_path_base + "hls_2M.m3u8";
      break;
    case "external":
      streaming_path = external_path;
      break;
    // Any unrecognised rendition name falls back to the same playlist as "best".
    default:
      streaming_path = streaming_path_base + "hls_12M_2048-1536.m3u8";
      break;
    }
    return streaming_path;
  }

  public string get_safe_name()
  {
    // Builds hash + "_" + safe_name, falling back to name when safe_name is null or empty; e.g.
    // hash "ab12", empty safe_name and name "clip.mp4" give "ab12_clip.mp4".
    string safe_name = this.hash + "_";
    if (this.safe_name != null && this.safe_name != string.Empty)
    {
      safe_name += this.safe_name;
    }
    else
    {
      safe_name += this.name;
    }
    return safe_name;
  }

  public string get_safe_basename()
  {
    if (this.extension != null && this.extension != string.Empty)
    {
      return this.get_safe_name().Replace(this.extension, string.Empty);
    }
    else
    {
      return this.get_safe_name();
    }
  }

  public string get_short_name()
  {
    // For example, hash "ab12" with extension ".mp4" gives "ab12.mp4". The same short name is used
    // for the persistent-data copy, the external-storage file, the APK entry and the spatial audio
    // asset.
    return this.hash + this.extension;
  }

  public string get_short_name_without_extension()
  {
    return this.hash;
  }

  public void assign_image(GameObject target, bool require_original = false, Action<GameObject> callback = null, bool use_caching = false)
  {
    // Non-streaming images are read from Resources synchronously, and callback is handed only to
    // the streaming URL loader.
    if (!this.streaming)
    {
      target.GetComponent<Renderer> ().material.mainTexture = resource_load_as_texture_2d (use_caching);
    }
    else
    {

      target.load_from_urls_with_cache("image", this.get_urls(require_original), callback);
    }
  }

  public void assign_image_offline(RawImage target, bool require_original = false, Action<RawImage> callback = null)
  {
    
    // Always reads from Resources without the resource-manager cache, whatever the streaming flag
    // says.
    Texture2D texture2d = resource_load_as_texture_2d(false);
    target.texture = texture2d;

    if (callback != null)
    {
      callback(target);
    }
  }

  public void assign_image(RawImage target, bool require_original = false, Action<RawImage> callback = null)
  {

    if (!this.streaming)
    {
      Debug.Log("is_copied_path_available: " + this.is_copied_path_available());
      if (this.is_copied_path_available())
      {
        
        string final_path = "file://" + this.get_copied_path();
        Debug.Log("final_path: " + final_path);
        target.load_from_url(final_path, delegate() {
          if (callback != null)
            {
              callback(target);
            }
        });
        return;

      }

      target.texture = resource_load_as_texture_2d(false);
      if (callback != null)
      {
        callback(target);
      }
    }
    else
    {
      target.load_from_urls_with_cache(this.get_urls(require_original), callback);
    }
  }

  public string get_external_storage_path()
  {
    
    string external_path = file_io_unity.get_instance().get_external_storage_path();
    string config_path = Path.Combine(external_path, Core.get_instance().app_id);
    string config_file_path = Path.Combine(config_path, "config.txt");

    string default_root_path = config_path;

    Debug.Log("ElsaTor default_root_path: " + default_root_path);
    string specified_root_path = ElsatorBranding.get_text(153, false);

    if (specified_root_path != string.Empty)
    {
      default_root_path = specified_root_path;
      Debug.Log("ElsaTor specified_root_path: " + default_root_path);
    }

    Debug.Log("ElsaTor config_file_path: " + config_file_path);
    if (Directory.Exists(config_path) && File.Exists(config_file_path))
    {
      Debug.Log("ElsaTor config_file exists.");

      string temp_path = File.ReadAllText(config_file_path);
      // Every CR and LF is removed, not only trailing ones, so a multi-line file is joined into a
      // single path.
      temp_path = temp_path.Replace("\n", string.Empty).Replace("\r", string.Empty);

      if (temp_path != string.Empty)
      {
        default_root_path = temp_path;
        Debug.Log("ElsaTor config_media_root_path: " + default_root_path);

      }

    }

    Debug.Log("ElsaTor final_media_root_path:" + default_root_path);

    string file_path = "file://" + Path.Combine(default_root_path, this.get_short_name());

    return file_path;
  }

  public string get_apk_path()
  {
    // Strips the jar URL prefix and the assets suffix to leave the archive path; e.g.
    // "jar:file:/data/app/base.apk!/assets" becomes "/data/app/base.apk".
    string apk_path = Core.get_instance().streaming_assets_path.Replace("!/assets", string.Empty).Replace("jar:file:", string.Empty);
    Debug.Log("apk_path: " + apk_path);
    return apk_path;
  }

  public bool is_should_be_extract()
  {
    // Strict comparison, so a size of exactly 1000000000, or the unknown value -1, returns false.
    if (this.size > 1000000000)
    {
      return true;
    }
    return false;
  }

  public bool is_copied_path_available()
  {
    return File.Exists(this.get_copied_path());
  }

  public string get_copied_path()
  {
    return Core.get_instance().persistent_data_path + "/" + this.get_short_name();
  }

  public void copy_from_apk(Action callback)
  {
    // Extracts the archive entry named by the short name into persistent data and runs callback
    // once extraction finishes.
    VideoManager.get_instance().extract_zip(this.get_apk_path(), this.get_short_name(), Core.get_instance().persistent_data_path, callback);
  }

  public void assign_video(
      GameObject target,
      Action<GameObject> callback = null,
      bool loop = true,
      bool autoplay = true,
      bool white = false,
      string resolution = "best",
      bool use_spatial = false,
      string external_path = ""
    )
  {

    if (!this.streaming)
    {

      string final_path = this.get_short_name();
      if (Core.get_instance().has_external_storage())
      {
        final_path = this.get_external_storage_path();
      }

      // When no copy exists yet, the video plays from the copy once the extraction is done.
      if (this.is_should_be_extract())
      {
        // final_path is set before the delegate captures it, so the deferred playback uses the
        // copy. The return keeps the synchronous play below from also running.
        final_path = "file://" + this.get_copied_path();
        if (!this.is_copied_path_available())
        {
          this.copy_from_apk(delegate(){
            VideoManager.get_instance().load_and_play(final_path, loop, autoplay, target, white, use_spatial);
            if (callback != null)
            {
              callback(target);
            }
          });
          return;
        }

      }
      else if (this.is_copied_path_available())
      {
        // Files under the extraction threshold still prefer an existing persistent-data copy over
        // the bundled or external path.
        final_path = "file://" + this.get_copied_path();
      }

      VideoManager.get_instance().load_and_play(final_path, loop, autoplay, target, white, use_spatial);
      if (callback != null)
      {
        callback(target);
      }
    }
    else
    {
      if (this.download)
      {
        // In download mode the original URL is fetched through the cache and the "video" loader
        // plays it, bypassing VideoManager and the playback flags.
        List<String> urls = get_urls(true);
        target.load_from_urls_with_cache("video", urls, delegate(GameObject g) {
            if (callback != null)
            {
              callback(g);
            }
        });
        return;
      }

      // Pure streaming: resolution picks the playlist through get_streaming_path, and "external"
      // uses external_path unchanged.
      string final_path = this.get_streaming_path(resolution, external_path);
      Debug.Log("Streaming: " + resolution + " " + final_path);

      VideoManager.get_instance().load_and_play(final_path, loop, autoplay, target, white, use_spatial);
      if (callback != null)
      {
        callback(target);
      }
    }
  }

  public void assign_audio(AudioSource target)
  {

    Debug.Log("assign_audio");
    if (!this.streaming)
    {
      // The local clip goes through the same callback as the streamed one, so both paths follow
      // the same stop and assign rules.
      AudioClip clip = this.resource_load_as_audio_clip();
      this.assign_audio_callback(target, clip);
    }
    else
    {
      Debug.Log("assign_audio streaming");
      target.load_from_urls_with_cache(this.get_urls(true), this.assign_audio_callback);
    }
  }

  public void play_audio()
  {
    Debug.Log("play_audio");
    if (!this.streaming)
    {
      AudioClip clip = this.resource_load_as_audio_clip();
      // Plays as a one-shot at the world origin, independent of any AudioSource.
      AudioSource.PlayClipAtPoint(clip, Vector3.zero);
    }
    else
    {
    }
  }

  private void assign_audio_callback(AudioSource target, AudioClip clip)
  {
    // A null clip, such as a failed load, stops the source instead of being assigned.
    if (clip == null)
    {
      target.Stop();
      return;
    }

    // Reassigning the same clip is skipped. Play is called only when the source is not already
    // playing.
    if (target.clip != clip)
    {
      target.clip = clip;
      if (!target.isPlaying)
      {
        target.Play();
      }
    }
  }


  // just init object , not play
  public void init_tb_audio_engine_object()
  {
    
    if (tb_audio_engine_object == null)
    {
      GameObject res_object = Resources.Load("Prefabs/TBAudioEngine") as GameObject;
      tb_audio_engine_object = GameObject.Instantiate(res_object);
    }
    
  }

  private void add_spatial_audio_litener(elsator_cinema cinema)
  {
    // The listener is added once per head object, and root is set only when the component is
    // created here.
    SpatialAudioListener listener = cinema.head_object.GetComponent<SpatialAudioListener>();
    if (listener == null)
    {
      listener = cinema.head_object.AddComponent<SpatialAudioListener>();
      listener.root = cinema.spatial_audio_root_object;
    }
  }

  public void play_spatial_audio_ready()
  {
    if (decoder != null)
    {
      decoder.play();
    }
  }

  public void sync_spatial_audio(float time_in_ms)
  {
    Debug.Log("sync_spatial_audio: " + time_in_ms);
    if (decoder != null)
    {
      // Drives the decoder from an external clock in milliseconds, so spatial audio follows the
      // caller's timeline.
      decoder.setExternalClockInMs(time_in_ms);
    }
  }

  public GameObject assign_spatial_audio(bool wait = false)
  {

    init_tb_audio_engine_object();

    if (!streaming)
    {
      // The streaming asset is named by the short name. wait=true sets no play trigger, so
      // playback starts only through play_spatial_audio_ready. Streaming files create nothing and
      // return whatever spatial_audio_object already holds, which may be null.
      string bundle_streamingasset = this.get_short_name();
      Debug.Log("assign_spatial_audio" + bundle_streamingasset);
      spatial_audio_object = new GameObject("spatial_audio");
      decoder = spatial_audio_object.AddComponent<TBSpatDecoder>();
      decoder.streamingAsset = bundle_streamingasset;
      decoder.loadTriggerType = TriggerType.Start;
      if (!wait)
      {
        decoder.playTriggerType = TriggerType.Start;
      }
      else {
        decoder.playTriggerType = TriggerType.None;
      }
    }
    else
    {
      Debug.Log("assign_spatial_audio is not support streaming");
    }

    return spatial_audio_object;
  }

  public void destroy_spatial_audio()
  {
    Debug.Log("destroy_spatial_audio");
    if (spatial_audio_object != null)
    {
      GameObject.Destroy(spatial_audio_object);
    }
  }

  public void preload()
  {
    // Loads through the resource-manager cache so a later cached load can reuse the texture.
    this.resource_load_as_texture_2d(true);
  }


  public void preload_async(Action<int> action, int index = 0)
  {
    if (!streaming)
    {
      Debug.Log("add_caching : " + resource_path());

      // The action receives index + 1 once caching completes, so a caller can chain through a list
      // of files. Streaming files skip caching and advance at once.
      ElsatorResourceManager.get_instance().cache_texture_async(this.resource_path(), delegate() {
          action(index + 1);
      });


    }
    else
    {
      if (action != null)
      {
        action(index + 1);
      }
      return;

    }

  }


  public Texture2D resource_load_as_texture_2d(bool use_caching = false)
  {
    if (use_caching)
    {
      Debug.Log("use_caching  : " + resource_path());
    
      // With caching, the load goes through ElsatorResourceManager. Otherwise Resources.Load is
      // used, and the as-cast yields null when the asset is missing or is not a Texture2D.
      return ElsatorResourceManager.get_instance().load_texture(resource_path());


    }
    else
    {
      return Resources.Load(resource_path()) as Texture2D;
    }

  }

  public AudioClip resource_load_as_audio_clip()
  {
    return Resources.Load(this.resource_path()) as AudioClip;
  }

  public List<string> get_urls(bool require_original)
  {
    // The list always holds exactly one URL: the preview, or the original when require_original is
    // true.
    List<string> urls = new List<string>();
    urls.Add(this.to_cdn(this.to_cdn(this.preview_path)));
    if (require_original)
    {
      urls.Clear();
      urls.Add(this.to_cdn(this.contents_path));
    }
    return urls;
  }

  public string resource_path()
  {
    // Resources paths take no extension, so the hash alone names the asset under files/nofilter.
    return "files/nofilter/" + this.hash;
  }

  public string local_url(bool require_original = true)
  {
    // Looks up the cache entry for the original contents URL.
    return Core.get_instance().cache_file_manager.get_cache_file(this.get_urls(true)[0]).local_url();
  }

  private string to_cdn(string path)
  {
    // Only paths that start with one of the two storage prefixes change, to the matching CDN host;
    // any other path is returned as given.
    path = path.Replace("https://storage.example/dev-builder", "http://dev-cdn.media.example");
    path = path.Replace("https://storage.example/builder", "http://cdn.media.example");
    
    return path;
  }

  public CacheFileRequest is_ready(bool require_original = true)
  {
    // Only streaming files with download set fill in the request; every other file returns it as
    // constructed. total comes from size and may be -1.
    CacheFileRequest request = new CacheFileRequest();
    if (this.streaming)
    {
      if (this.download)
      {
        request.urls = this.get_urls(require_original);
        request.required = !Core.get_instance().cache_file_manager.is_ready(this.get_urls(require_original));
        request.total = this.size;
      }
    }
    else
    {
      Debug.Log("is_ready: " + this.get_safe_basename() + "is not stereaming");
    }
    Debug.Log("request.required: " + request.required + " -> " + this.get_safe_basename());
    return request;
  }

  public void ensure_existence()
  {
    // Videos are checked in streaming assets by safe name, and everything else through Resources
    // by hash. A missing asset switches streaming on, so later assign and is_ready calls use URLs
    // instead. result is only logged.
    bool result = true;
    if (!streaming)
    {
      if (this.element == "video")
      {
        string path = System.IO.Path.Combine(Core.get_instance().streaming_assets_path, this.get_safe_name());
        if (!System.IO.File.Exists(path))
        {
          result = false;
          this.streaming = true;
        }
      }
      else
      {
        UnityEngine.Object t = Resources.Load(this.resource_path());
        if (t == null)
        {
          result = false;
          this.streaming = true;
        }
      }
    }
    else
    {
      result = false;
    }

    Debug.Log(result + " -Ensure-" + this.get_safe_name());
  }
}
