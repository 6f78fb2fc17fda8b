/*
 * Models one scene item, an image or video panorama, and drives its life from selection to
 * teardown. The static start, clear and medias methods choose the active item from the current
 * folder or the whole list. start_process then routes to a dialog, a download, a leading branding
 * or the viewer. navigate writes the item's path and VR type into Core and either loads the
 * cinema_1 scene or reapplies the open cinema after destroying the previous item. Inside the
 * cinema, init builds audio, music, spatial audio, markers and questions, and the per-frame
 * on_update drives preloading, marker creation, speaker volumes, the timeout, a blackout check and
 * queued remote navigation; destroy undoes this and resets the video flags.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RenderHeads.Media.AVProVideo;

public class ElsatorMedia : ElsatorBase
{
    /// <summary>
    /// The item being shown. It is set by start, do_navigate and on_focus_button_pressed, and
    /// emptied by clear; the download callbacks restart from it.
    /// </summary>
    public static ElsatorMedia active_media = null;
    /// <summary>
    /// Holds an item queued by navigate_remotely. The on_update of whichever item is active reads
    /// it, navigates to it and empties it, so navigation happens inside the frame loop and once per
    /// request.
    /// </summary>
    public static ElsatorMedia active_media_remote_control = null;
    /// <summary>
    /// Filled by do_navigate just before active_media is replaced; when the scene is kept, this
    /// item is destroyed there.
    /// </summary>
    public static ElsatorMedia previous_active_media = null;

    public static List<string> played_audios = new List<string>();

    public string user = string.Empty;
    public string project = string.Empty;
    /// <summary>
    /// Compared with "image" and "video" throughout. Any value other than "image" marks the item as
    /// needing a media player, which makes spatial audio wait for the video and follow its first
    /// frame.
    /// </summary>
    public string element = "image";
    public string thumbnail_path = string.Empty;
    public string contents_path = string.Empty;
    public bool use_label = true;
    public string label = string.Empty;
    public string vrtype = string.Empty;
    /// <summary>
    /// geometry only matters when panoramic is "360"; get_vr_type reads both.
    /// </summary>
    public string geometry = "default";
    public string panoramic = "360";
    public string audio_thumbnail_path = string.Empty;
    public string audio_contents_path = string.Empty;
    public int order;
    public bool streaming;
    public bool audio_streaming;
    public bool audio_spatial;
    public string music_thumbnail_path = string.Empty;
    public string music_contents_path = string.Empty;
    public bool music_loop = true;
    public float music_volume = 1.0f;
    public bool music_streaming;
    public bool music_spatial;
    public bool enable_next = true;
    public string folder = string.Empty;
    /// <summary>
    /// Prefix joined to an image's extension-less file name in get_contents_path.
    /// </summary>
    private string resource_path = "files/nofilter/";
    public float offset_y;
    /// <summary>
    /// The value "stop" turns off looping for the video and the four quad sources through
    /// is_loopable.
    /// </summary>
    public string transition = "none";
    /// <summary>
    /// Only "simple" arms on_update_timeout, which compares timeout_duration with the cinema's
    /// current time in the units that time uses.
    /// </summary>
    public string timeout = "none";
    public int timeout_duration = 10000;
    public bool visibile_in_home;
    /// <summary>
    /// While true, on_update runs link preloading instead of marker work, so markers wait until
    /// every flagged link has been preloaded.
    /// </summary>
    private bool in_preloading;
    /// <summary>
    /// True from init until on_update_markers_creation finds nothing left to build; it chooses
    /// between the creation and idle marker updates.
    /// </summary>
    private bool in_marker_creation;

    /// <summary>
    /// "blend" is the only method that builds and drives the four quad sources.
    /// </summary>
    private string spatial_method = "blend";
    /// <summary>
    /// "quad_cross" gives the speaker angle an offset of 0 degrees; any other layout gives -45.
    /// </summary>
    private string spatial_layout = "quad_cross";

    public float roll;
    public float pitch;
    public float yaw;

    /// <summary>
    /// Makes sure the four quad sources are started together only once per init.
    /// </summary>
    private bool spatial_played_old;

    public string behaviour_on_playing_hotspot = "none";

    /// <summary>
    /// Extra files used by cubic layouts: they are queued for download with image items, give the
    /// first thumbnail and are preloaded in a chain.
    /// </summary>
    public List<ElsatorFile> renditions = new List<ElsatorFile>();

    /// <summary>
    /// Set by the player's FirstFrameReady event. is_not_ready and the blackout check read it, and
    /// init and destroy clear it.
    /// </summary>
    public bool video_first_frame_ready;

    /// <summary>
    /// Millisecond timestamp taken when the video player is handed over; -1 means no player, which
    /// turns the blackout check off.
    /// </summary>
    private int active_media_player_play_at = -1;

    public string resolution_video = "best";
    public string external_path = string.Empty;

    public float right_roll;
    public float right_pitch;
    public float right_yaw;

    public float left_v_offset;
    public float right_v_offset;

    public bool fill_back_enabled;
    public Color fill_back_color;
    public GameObject fill_back_object;
    /// <summary>
    /// Polar angle in degrees that the fill sphere covers from its pole: 90 gives a half sphere and
    /// 180 a full one.
    /// </summary>
    public float fill_back_length =  90;

    public ElsatorBranding template_branding;
    public ElsatorTemplateLevel template_level;

    public override string get_class_name()
    {
        return "media";
    }

    /// <summary>
    /// Set in do_navigate; get_elapsed_time measures from it, so until the first navigate it stays
    /// -1.
    /// </summary>
    private int media_started_at = -1;

    /// <summary>
    /// Sets up the item once the cinema holds it. Preloading is flagged before the markers so that
    /// on_update does preload work first. in_marker_creation is raised so that later frames build
    /// markers, and the flags are reset so that showing the item again starts clean.
    /// </summary>
    public void init(GameObject parent, bool finder_mode = false)
    {
        Debug.Log("media.init()");

        track_google_analytics();

        spatial_initialized_old = false;
        spatial_played_old = false;

        if (ElsatorBranding.get_bool(198, false))
        {
            in_preloading = true;
            on_start_preload();
        }
        else
        {
            in_preloading = false;
        }

        init_background(parent, finder_mode);

        in_marker_creation = true;
        init_markers(parent, finder_mode);


        init_root(parent);

        init_questions();

        is_timeout = false;


        video_first_frame_ready = false;
    }

    /// <summary>
    /// Called once per frame with the cinema. Preload and marker work never run in the same frame;
    /// the old quad blending runs only after init_spatial_audio_old built its sources.
    /// </summary>
    public void on_update(elsator_cinema cinema)
    {
        if (in_preloading)
        {
            on_update_preload();
        }
        else
        {
            on_update_markers(cinema);
        }

        if (spatial_initialized_old)
        {
            update_spatial_audio_old(cinema);
        }

        sync_spatial_audio();

        on_update_timeout(cinema.get_current_time());
        on_update_media_player_status();


        // The queued item may be this one or another; it is navigated once and the slot emptied.
        if(active_media_remote_control != null)
        {
            active_media_remote_control.navigate();
            active_media_remote_control = null;
        }
    }

    /// <summary>
    /// Reports a blackout incident at most once per showing: the player says it plays, more than
    /// 4500 ms have passed since assign_video, and no first frame has come. destroy clears
    /// incident_reported.
    /// </summary>
    private void on_update_media_player_status()
    {
        if(active_media_player != null && 
                active_media_player.Control != null && 
                active_media_player.Control.IsPlaying() &&
                active_media_player_play_at > -1 &&
                !video_first_frame_ready &&
                !incident_reported &&
                TimeUtils.elapsed_in_milliseconds(active_media_player_play_at) > 4500){
            incident_reported = true;
            IncidentManager.get_instance().report_video(file, "video_playing_blackout_but_audible_error", string.Empty, false);
        }
    }

    bool incident_reported = false;

    bool is_timeout = false;
    /// <summary>
    /// Latches after the first firing. With the default 10000, a current time of 10001 navigates to
    /// destination once and later frames do nothing; any timeout other than "simple" never fires.
    /// </summary>
    private void on_update_timeout(int current_time)
    {
        if (!is_timeout)
        {
            if (this.timeout == "simple")
            {
                if (current_time > timeout_duration)
                {
                    is_timeout = true;
                    if (destination != null)
                    {
                        destination.navigate();
                    }
                }
            }
        }
    }


    /// <summary>
    /// Builds the sound sources in this order: plain audio, music, the old four-speaker set, then
    /// the spatial decoder. The decoder is told to wait when a video player is needed, so it can
    /// start on the first frame.
    /// </summary>
    public void init_background(GameObject parent, bool finder_mode)
    {
        init_audio(parent);
        init_music(parent);
        init_spatial_audio_old(parent);

        bool require_media_element = false;
        if (element != "image")
        {
            require_media_element = true;
        }


        init_spatial_audio(require_media_element);
    }

    /// <summary>
    /// Only a video without its first frame counts as not ready; images are always ready.
    /// </summary>
    public bool is_not_ready()
    {
        if (element == "video")
        {
            if (!video_first_frame_ready)
            {
                return true;
            }
        }
        return false;
    }



    private MediaPlayer active_media_player;
    private GameObject audio_object;

    private float spatial_blend_weight;

    private bool spatial_initialized_old = false;
    private AudioSource spatial_fl_source;
    private AudioSource spatial_fr_source;
    private AudioSource spatial_br_source;
    private AudioSource spatial_bl_source;
    private GameObject  spatial_audio_object;

    /// <summary>
    /// Hands the file's video to target with looping taken from is_loopable, and with the chosen
    /// resolution and external path. When the file answers, the handler records the start time for
    /// the blackout check and subscribes to the player. FirstFrameReady marks readiness and starts
    /// synced spatial audio; Error reports a loading incident with the error text. The optional
    /// callback gets target, not the player object.
    /// </summary>
    public void assign_video(GameObject target, System.Action<GameObject> callback = null)
    {
        Debug.Log("file: "+file.hash);
        file.assign_video(target, (go) =>
        {
            active_media_player_play_at = TimeUtils.now_in_milliseconds();
            active_media_player = go.GetComponent<MediaPlayer>();
            if (active_media_player != null)
            {
                active_media_player.Events.AddListener((m, event_type, err) =>
                {
                    Debug.Log(" ++  ++ "+event_type.ToString());
                    if (event_type == MediaPlayerEvent.EventType.FirstFrameReady)
                    {
                        video_first_frame_ready = true;
                        
                        Debug.Log(DateTimeExtension.debug_second_ms_string(System.DateTime.Now) + event_type.ToString());

                        if (required_spatial_audio_sync())
                        {
                            this.play_spatial_audio();
                        }
                    }else if(event_type == MediaPlayerEvent.EventType.Error)
                    {
                        string desc = string.Empty;

                        desc = err.ToString();
                        IncidentManager.get_instance().report_video(file, "video_loading_error", desc, true);

                    }
                });
            }



            if (required_spatial_audio_sync())
            {
            }
            


            if (callback != null)
            {
                callback(target);
            }
        }, is_loopable(), true, false, resolution_video, false, external_path);
    }

    /// <summary>
    /// True for any non-image item that has a spatial audio file, the case where spatial playback
    /// must follow the video's first frame.
    /// </summary>
    public bool required_spatial_audio_sync()
    {
        if (element != "image" && spatial_audio != null)
        {
            return true;
        }
        return false;
    }

    private void play_spatial_audio()
    {
        if (spatial_audio != null)
        {
            spatial_audio.play_spatial_audio_ready();
        }
    }

    private void sync_spatial_audio()
    {
        if (required_spatial_audio_sync())
        {
            if (active_media_player != null)
            {
            }
        }
    }

    /// <summary>
    /// Turns the scene root about Y by 90 minus offset_y; an offset_y of 30 gives 60 degrees.
    /// </summary>
    public void init_root(GameObject root_object)
    {
        root_object.transform.rotation = Quaternion.Euler(0, 90-offset_y, 0);
    }

    /// <summary>
    /// Without an audio file nothing is made; otherwise a free "audio" object carries the source,
    /// and destroy removes it.
    /// </summary>
    public void init_audio(GameObject parent)
    {
        if (audio == null)
        {
            return;
        }

        audio_object = new GameObject("audio");
        AudioSource source = audio_object.AddComponent<AudioSource>();
        audio.assign_audio(source);
    }

    /// <summary>
    /// With no music file, a running "music" object is stopped only for video items, so images
    /// leave earlier music playing. Otherwise music_spatial chooses between a positioned source and
    /// the shared persistent one.
    /// </summary>
    public void init_music(GameObject parent)
    {
        if (this.music == null)
        {
            /* stop the music if music is null, and 360 video */
            GameObject music_object = GameObject.Find("music");
            if (music_object != null)
            {
                AudioSource source = music_object.GetComponent<AudioSource>();
                if (source.isPlaying && element == "video")
                {
                    source.Stop();
                }
            }
            return;
        }

        if (this.music_spatial)
        {
            init_music_3d(parent);
        }
        else
        {
            init_music_2d();
        }
    }

    /// <summary>
    /// Replaces any "music" object with a fully 3D looping source placed one unit along -X under
    /// parent, so it turns with the scene.
    /// </summary>
    private void init_music_3d(GameObject parent)
    {
        GameObject music_object = GameObject.Find("music");
        if (music_object != null)
        {
            GameObject.Destroy(music_object);
        }
        music_object =  new GameObject("music");


        AudioSource source = music_object.AddComponent<AudioSource>();
        source.spatialize = true;
        source.spatialBlend = 1.0f;
        source.loop = music_loop;
        source.volume = music_volume;

        music.assign_audio(source);

        music_object.transform.SetParent(parent.transform);
        music_object.transform.localPosition = new Vector3(-1.0f, 0.0f, 0.0f);
    }


    /// <summary>
    /// Reuses the "music" object kept across scene loads, creating it once. Play is called only
    /// when the source is idle, so playing music is not restarted from the start.
    /// </summary>
    private void init_music_2d()
    {
        GameObject music_object = GameObject.Find("music");
        if (music_object == null)
        {
            music_object = new GameObject("music");
            music_object.AddComponent<AudioSource>();
            GameObject.DontDestroyOnLoad(music_object);
        }

        AudioSource source =music_object.GetComponent<AudioSource>() ;
        source.loop = this.music_loop;

        source.volume = this.music_volume;

        music.assign_audio(source);

        if (!source.isPlaying)
        {
            source.Play();
        }
    }


    /// <summary>
    /// Keeps the decoder object that on_loop restarts; nothing happens without a spatial audio
    /// file.
    /// </summary>
    public void init_spatial_audio(bool wait = false)
    {
        if (spatial_audio != null)
        {
            spatial_audio_object = spatial_audio.assign_spatial_audio(wait);
        }
    }

    /// <summary>
    /// Builds the four-speaker set only when all four files exist. Each source loops as is_loopable
    /// says and does not play on awake, because update_spatial_audio_old starts them together once
    /// every clip has loaded.
    /// </summary>
    private void init_spatial_audio_old(GameObject parent)
    {
        if (spatial_method == "blend")
        {
            if (spatial_fl != null && spatial_fr != null && spatial_br != null && spatial_bl != null)
            {
                {
                    GameObject spatial_fl_object = new GameObject("spatial_fl_object");
                    spatial_fl_source = spatial_fl_object.AddComponent<AudioSource>();
                    spatial_fl_source.loop = is_loopable();
                    spatial_fl_source.playOnAwake = false;
                    spatial_fl.assign_audio(spatial_fl_source);
                }

                {
                    GameObject spatial_fr_object = new GameObject("spatial_fr_object");
                    spatial_fr_source = spatial_fr_object.AddComponent<AudioSource>();
                    spatial_fr_source.loop = is_loopable();
                    spatial_fr_source.playOnAwake = false;
                    spatial_fr.assign_audio(spatial_fr_source);
                }

                {
                    GameObject spatial_br_object = new GameObject("spatial_br_object");
                    spatial_br_source = spatial_br_object.AddComponent<AudioSource>();
                    spatial_br_source.loop = is_loopable();
                    spatial_br_source.playOnAwake = false;
                    spatial_br.assign_audio(spatial_br_source);
                }

                {
                    GameObject spatial_bl_object = new GameObject("spatial_bl_object");
                    spatial_bl_source = spatial_bl_object.AddComponent<AudioSource>();
                    spatial_bl_source.loop = is_loopable();
                    spatial_bl_source.playOnAwake = false;
                    spatial_bl.assign_audio(spatial_bl_source);
                }

                spatial_initialized_old = true;
            }
        }
    }
    /// <summary>
    /// First waits until all four clips are loaded, then plays them together so they stay aligned.
    /// Every frame it sets the volumes from the angle between the sound direction (root yaw - 90 +
    /// layout offset) and the head's yaw. At 0 rad, front-left gets 1, back-right -1 and the other
    /// two 0; at 90 degrees, back-left gets 1 and front-right -1, so the loudness moves around the
    /// four sources as the head turns.
    /// </summary>
    private void update_spatial_audio_old(elsator_cinema cinema)
    {
        if (!spatial_initialized_old)
        {
            return;
        }

        if (!spatial_played_old)
        {
            if (spatial_fl_source.clip.loadState == AudioDataLoadState.Loaded && 
                spatial_fr_source.clip.loadState == AudioDataLoadState.Loaded && 
                spatial_bl_source.clip.loadState == AudioDataLoadState.Loaded && 
                spatial_br_source.clip.loadState == AudioDataLoadState.Loaded )
            {
                spatial_played_old = true;
                spatial_fl_source.Play();
                spatial_fr_source.Play();
                spatial_bl_source.Play();
                spatial_br_source.Play();
            }
        }

        float offset = -45.0f;
        if (this.spatial_layout == "quad_cross")
        {
            offset = 0.0f;
        }


        float sound_direction = cinema.root_object.transform.rotation.eulerAngles.y - 90.0f + offset;


        float head_direction = cinema.head_object.transform.rotation.eulerAngles.y;

        float rad = (sound_direction - head_direction) * Mathf.PI / 180.0f;


        if (spatial_method == "blend")
        {
            spatial_fl_source.volume = Mathf.Cos(rad);
            spatial_fr_source.volume = -Mathf.Sin(rad);

            spatial_br_source.volume = -Mathf.Cos(rad);
            spatial_bl_source.volume = Mathf.Sin(rad);
        }
        
    }

    /// <summary>
    /// Lowest order among the items of the current folder, or null when there are none.
    /// </summary>
    public static ElsatorMedia get_first()
    {
        return medias().OrderBy(m => m.order).FirstOrDefault();
    }

    /// <summary>
    /// Next item by strictly greater order, wrapping around to the first. With orders 1, 3, 5, the
    /// item at 5 finds nothing and gets 1; items with equal order are skipped.
    /// </summary>
    public ElsatorMedia get_next()
    {
        Debug.Log("get_next()");
        ElsatorMedia first_media = medias().OrderBy(m => m.order).Where(mm => mm.order > this.order).FirstOrDefault();

        if (first_media == null)
        {
            first_media = get_first();
        }

        return first_media;
    }

    /// <summary>
    /// Without an active folder, the shared DataManager list itself is returned. Otherwise a new
    /// list holds that folder's items, and when the folder is first in DataManager's folder list,
    /// the items with no folder are added after them.
    /// </summary>
    public static List<ElsatorMedia> medias()
    {
        if (ElsatorFolder.active_folder == null)
        {
            return DataManager.get_instance().medias;
        }
        else
        {
            List<ElsatorMedia> medias = new List<ElsatorMedia>();
            foreach (ElsatorMedia media in DataManager.get_instance().medias.Where(mm => mm.folder == ElsatorFolder.active_folder._id))
            {
                medias.Add(media);
            }

            if (DataManager.get_instance().folders.IndexOf(ElsatorFolder.active_folder) == 0)
            {
                foreach (ElsatorMedia media in DataManager.get_instance().medias.Where(mm => mm.folder == string.Empty))
                {
                    medias.Add(media);
                }
            }

            return medias;
        }
    }

    /// <summary>
    /// Acts only when an item is active. It clears and drops the cinema, so the next do_navigate
    /// loads the scene again, then destroys the item.
    /// </summary>
    public static void clear()
    {
        if (ElsatorMedia.active_media != null)
        {
            if (elsator_cinema.active != null)
            {
                elsator_cinema.active.clear();
                elsator_cinema.active = null;
            }

            ElsatorMedia.active_media.destroy();
            ElsatorMedia.active_media = null;
        }
    }

    /// <summary>
    /// Always clears first. A null override falls back to the lowest-order item, and with no item
    /// at all nothing starts.
    /// </summary>
    public static void start(ElsatorMedia override_media)
    {
        ElsatorMedia.clear();
        if (override_media != null)
        {
            ElsatorMedia.active_media = override_media;
        }
        else
        {
            ElsatorMedia.active_media = ElsatorMedia.get_first();
        }

        Debug.Log("override_media " + ElsatorMedia.active_media);

        if (ElsatorMedia.active_media != null)
        {
            ElsatorMedia.active_media.start_process();
        }
    }

    /// <summary>
    /// Checks run in priority order: the dialog first, then pending downloads, then the first
    /// leading branding, and only then the viewer. Each download_required call builds a new
    /// request, so the one stored is separate from the one tested.
    /// </summary>
    private void start_process()
    {
        if (dialog_required())
        {
            Debug.Log("ElsaTorMedia: dialog_required");
            CacheFileRequest.active_request = download_required();
            Router.get_instance().nagivate("elsator_next_dialog");
        }
        else if (download_required().required)
        {
            Debug.Log("ElsaTorMedia: download_required");
            CacheFileRequest.active_request = download_required();
            Router.get_instance().nagivate("elsator_next_download");
        }
        else if (DataManager.get_instance().before_brandings.Count > 0)
        {
            ElsatorBranding.active_branding = DataManager.get_instance().before_brandings.First();
            ElsatorBranding.active_branding.navigate();
        }
        else
        {
            start_viewer();
        }
    }
    /// <summary>
    /// Sends the start_viewer event with log data for this item before navigating.
    /// </summary>
    public void start_viewer()
    {
        Debug.Log("*** start_viewer *** " + file.safe_name);
        EventManager.get_instance().execute("start_viewer", new LoggingManager.LogData("start_viewer", this));
        navigate();
    }

    public bool is_loopable()
    {
        return transition != "stop";
    }


    /// <summary>
    /// Builds a link to destination at the point the main camera faces, turned into UV coordinates.
    /// x is shifted by -25 and y scaled by 100 to form the offset ratios, and the link is created
    /// and triggered at once. Idle marker updates drive it and destroy removes it.
    /// </summary>
    public void add_auto_link()
    {
        Debug.Log("add_auto_link");

        auto_link = new ElsatorLink();
        auto_link.destination = destination;
        Vector3 forward = Camera.main.transform.forward;

        Vector2 uv = ElravexUtils.spherical_to_uv(forward);
        auto_link.offset_x_ratio = uv.x - 25;
        auto_link.offset_y_ratio = uv.y * 100;

        auto_link.create(null);
        auto_link.on_focus_button_pressed(null);
    }

    ElsatorLink auto_link;

    public void navigate()
    {
        do_navigate();
    }
    
    /// <summary>
    /// The scene is loaded when the level is not cinema_1 or no cinema is active. Core is given the
    /// path, VR type and scene id before either branch, so the loaded or reused cinema finds them.
    /// In the same scene, the screen goes black, the previous item is destroyed, and the cinema is
    /// reapplied.
    /// </summary>
    private  void do_navigate()
    {
        Log.logging_complete();

        Debug.Log("navigate");
        bool should_change_scene = false;
        if(Application.loadedLevelName != "cinema_1" || elsator_cinema.active == null)
        {
            should_change_scene = true;
            Debug.Log("scene_change_requried");
        }

        ElsatorMedia.previous_active_media = ElsatorMedia.active_media;
        ElsatorMedia.active_media = this;

        Core.get_instance().active_movie_path = get_contents_path();
        Core.get_instance().active_player_mode = get_vr_type();
        Core.get_instance().active_shared_movie = true;

        Core.get_instance().active_elsator_scene_level_id = 2;

        media_started_at = TimeUtils.now_in_milliseconds();

        if (should_change_scene)
        {
            Router.get_instance().nagivate("cinema_1");
        }
        else
        {
            if (elsator_cinema.active != null)
            {
                elsator_cinema.active.apply_black_screens();
            }

            if (ElsatorMedia.previous_active_media != null)
            {
                ElsatorMedia.previous_active_media.destroy();
            }
            elsator_cinema.active.apply();
        }

        
    }

    /// <summary>
    /// Streaming items return contents_path unchanged. For images, "pano.jpg" with extension ".jpg"
    /// becomes "files/nofilter/pano"; Replace strips every occurrence of the extension, and with no
    /// file or an empty name the path is "Textures/black". All other elements use the file's safe
    /// name.
    /// </summary>
    public string get_contents_path()
    {
        if (streaming)
        {
            return this.contents_path;
        }


        if (element == "image")
        {
            if (file != null && file.safe_name != string.Empty)
            {
                string file_name = file.safe_name.Replace(file.extension, string.Empty);
                return Path.Combine(resource_path, file_name);
            }
            else
            {
                return "Textures/black";
            }
        }
        else if (element == "video")
        {
            return file.get_safe_name();
        }
        else
        {
            return file.get_safe_name();
        }
    }

    public bool is_cubic()
    {
        VRUtils.VRType vr_type = get_vr_type();
        if (vr_type == VRUtils.VRType.cubic_3d_sbs || vr_type == VRUtils.VRType.cubic_3d_stack)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// An empty or null panoramic is saved back as "360" before mapping. "360" then splits by
    /// geometry, the other known strings each map to one type, and any unknown value falls back to
    /// Spherical.
    /// </summary>
    public VRUtils.VRType get_vr_type()
    {
        if (panoramic == null || panoramic == string.Empty)
        {
            panoramic = "360";
        }

        if (panoramic == "360")
        {
            switch (geometry)
            {
                case "default":
                    return VRUtils.VRType.Spherical;
                case "cube":
                    return VRUtils.VRType.SphericalCube;
                case "pyramid":
                    return VRUtils.VRType.SphericalPyramid;
                default:
                    return VRUtils.VRType.Spherical;
            }
        }
        else if (panoramic == "360_3d")
        {
            return VRUtils.VRType.TopBottomSpherial;
        }
        else if (panoramic == "180")
        {
            return VRUtils.VRType.Single180;
        }
        else if (panoramic == "cubic_3d_sbs")
        {
            return VRUtils.VRType.cubic_3d_sbs;
        }
        else if (panoramic == "cubic_3d_stack")
        {
            return VRUtils.VRType.cubic_3d_stack;
        }
        else if (panoramic == "180_sbs")
        {
            return VRUtils.VRType.LeftRight180;
        }
        else if (panoramic == "180_stack")
        {
            return VRUtils.VRType.TopBottom180;
        }
        else
        {
            return VRUtils.VRType.Spherical;
        }
    }

    /// <summary>
    /// Gathers every file this item needs into one request. Image items add the main file with
    /// false and each rendition with true, while other items add the main file with true; audio,
    /// music and marker icons are then added. Finishing restarts the active item, and cancelling
    /// sends on_home.
    /// </summary>
    public override CacheFileRequest download_required()
    {
        CacheFileRequest request = new CacheFileRequest();

        if (file != null)
        {
            if (file.element == "image")
            {
                request.merge(file, false);

                foreach (ElsatorFile rendition in this.renditions)
                {
                    Debug.Log("Rendition: " + rendition.get_safe_basename());
                    request.merge(rendition, true);
                }
            }
            else
            {
                request.merge(file, true);
            }
        }
        if (audio != null)
        {
            request.merge(audio, true);
        }

        if (music != null)
        {
            request.merge(music, true);
        }

        this.download_required_marker(request);

        request.next_callback = new System.Action(delegate()
        {
            start(ElsatorMedia.active_media);
        });

        request.cancel_callback = new System.Action(delegate()
        {
            EventManager.get_instance().execute("on_home", null);
        });

        return request;
    }

    /// <summary>
    /// True for the five side-by-side or stacked layouts; the Spherical variants and Single180
    /// count as mono.
    /// </summary>
    public bool is_stereoscopic()
    {
        return get_vr_type() == VRUtils.VRType.TopBottomSpherial || get_vr_type() == VRUtils.VRType.cubic_3d_sbs ||
                                get_vr_type() == VRUtils.VRType.cubic_3d_stack || get_vr_type() == VRUtils.VRType.LeftRight180 ||
                                get_vr_type() == VRUtils.VRType.TopBottom180;
    }

    /// <summary>
    /// Stops and plays the spatial decoder again so its audio begins anew with each video loop.
    /// </summary>
    public void on_loop()
    {
        if (spatial_audio_object != null)
        {
            TBE.TBSpatDecoder spatial_audio = spatial_audio_object.GetComponent<TBE.TBSpatDecoder>();
            if (spatial_audio)
            {
                spatial_audio.stop();
                spatial_audio.play();
            }
        }
    }

    /// <summary>
    /// Tears down what init and assign_video built: the markers that belong to this item, the auto
    /// link, the spatial decoder, the audio object, each of the four quad sources and the fill
    /// sphere. The video flags are reset at the end so the same item can be shown again.
    /// </summary>
    public void destroy()
    {
       Debug.Log("ElsatorMedia.destroy()");

       in_marker_creation = false;
        

        EasyMovieTextureManager.get_instance().on_destroy();

        foreach (ElsatorHotspot hotspot in DataManager.get_instance().hotspots.Where(h => h.media == this))
        {
            hotspot.destroy();
        }

        foreach (ElsatorLink hotspot in DataManager.get_instance().links.Where(h => h.media == this))
        {
            hotspot.destroy();
        }

        foreach (ElsatorAction hotspot in DataManager.get_instance().actions.Where(h => h.media == this))
        {
            hotspot.destroy();
        }

        foreach (ElsatorInput hotspot in DataManager.get_instance().inputs.Where(h => h.media == this))
        {
            hotspot.destroy();
        }

        Debug.Log("Destroy auto_link");
        if (auto_link != null)
        {
            auto_link.destroy();
            auto_link = null;
        }

        if (spatial_audio != null)
        {
            spatial_audio.destroy_spatial_audio();
        }

        if (audio_object != null)
        {
            GameObject.Destroy(audio_object);
        }

        foreach (AudioSource source in new AudioSource[] { spatial_fl_source, spatial_fr_source, spatial_br_source, spatial_bl_source })
        {
            if (source != null)
            {
                GameObject.Destroy(source.gameObject);
            }
        }

        if(fill_back_object != null)
        {
            GameObject.Destroy(fill_back_object);
        }

        active_media_player_play_at = -1;
        video_first_frame_ready = false;
        incident_reported = false;
    }

    /// <summary>
    /// Either way the item becomes active. With skip-home on, control goes through the next
    /// branding instead of start.
    /// </summary>
    public void on_focus_button_pressed(GameObject go)
    {
        if (Core.get_instance().skip_home_enabled())
        {
            active_media = this;
            ElsatorBranding.on_next_branding();
        }
        else
        {
            active_media = this;
            ElsatorMedia.start(this);
        }
    }

    /// <summary>
    /// Picks the thumbnail in this order: its own icon, then the first rendition for cubic layouts,
    /// then a built-in video icon, then the main file's image.
    /// </summary>
    public void assign_thumbnail(UnityEngine.UI.RawImage image)
    {
        if (icon != null)
        {
            icon.assign_image(image, false, null);
        }
        else if(is_cubic()){
            ElsatorFile file = renditions.FirstOrDefault();
            if(file != null){
                file.assign_image(image, false, null);
            }
        }
        else if (element == "video")
        {
            image.texture = Resources.Load("Textures/nofilter/icons/icon_video") as Texture2D;
        }
        else
        {
            this.file.assign_image(image, false, null);
        }
    }

    public int get_elapsed_time(){
        return TimeUtils.elapsed_in_milliseconds(media_started_at);
    }

    /// <summary>
    /// Converts player milliseconds to seconds, so 12500 becomes 12.5; with no player it returns 0.
    /// </summary>
    public float get_video_time()
    {
        if (active_media_player != null && active_media_player.Control != null)
        {
            return active_media_player.Control.GetCurrentTimeMs() / 1000.0f;
        }
        else
        {
            return 0.0f;
        }
    }

    /// <summary>
    /// Only queues the item; an unknown id queues null, which on_update ignores.
    /// </summary>
    public static void navigate_remotely(string media_id)
    {
        ElsatorMedia media = DataManager.get_instance().medias.Where(m => m._id == media_id).FirstOrDefault();
        active_media_remote_control = media;
    }

    /// <summary>
    /// Turns every question off, then back on for those tied to this item, so only its own can be
    /// asked.
    /// </summary>
    private void init_questions()
    {
        Debug.Log("init_questions");
        foreach (ElsatorQuestion question in DataManager.get_instance().questions)
        {
            question.set_should_ask(false);
        }

        foreach (ElsatorQuestion question in DataManager.get_instance().questions.Where(q => q.media == this))
        {
            question.set_should_ask(true);
        }

    }

    /// <summary>
    /// First question still marked to ask whose timing matches; after init_questions these all
    /// belong to this item.
    /// </summary>
    public ElsatorQuestion get_next_question(string timing)
    {
        Debug.Log("get_next_question: "+timing);
        ElsatorQuestion question = DataManager.get_instance().questions.Where(q => q.should_ask && q.timing == timing).FirstOrDefault();
        return question;

    }

    /// <summary>
    /// Builds a sphere of radius 650 with 50 by 50 segments that covers the full circle around and
    /// fill_back_length degrees from the pole. With 90 it makes a half sphere, and the -90 degree
    /// turn about X points its pole along the root's axis. The sphere is parented to the touch root
    /// and destroy removes it.
    /// </summary>
    public void init_fill(GameObject root_touch_object)
    {
        if(this.fill_back_enabled)
        {
            fill_back_object = new GameObject("sphere");


            MeshFilter mesh_filter = fill_back_object.AddComponent<MeshFilter>();
            mesh_filter.mesh = SphereBufferGeometry(650.0f, 50, 50, 0,  2 * Mathf.PI,    0, (fill_back_length/180.0f) * Mathf.PI );
            MeshRenderer mesh_renderer = fill_back_object.AddComponent<MeshRenderer>();

            Shader shader = Resources.Load("Shaders/Unlit - Color Revert") as Shader;
            Material material = Resources.Load("Materials/unite_color") as Material;
            mesh_renderer.material = material;            
            material.shader = shader;
            material.color = this.fill_back_color;

            fill_back_object.transform.parent = root_touch_object.transform;
            fill_back_object.transform.localRotation = Quaternion.Euler(new Vector3(-90.0f, 0, 0));
        }
    }

    /// <summary>
    /// Builds a sphere patch on a grid of (heightSegments+1) by (widthSegments+1) vertices: u
    /// sweeps phi and v sweeps theta, so 50 by 50 gives 2601 vertices. Each cell gets two
    /// triangles, but pole rows drop the one that would collapse to a point.
    /// </summary>
    public Mesh SphereBufferGeometry( float radius,
                                        int widthSegments,
                                        int heightSegments,
                                        float phiStart,
                                        float phiLength,
                                        float thetaStart,
                                        float thetaLength
    )
    {
        float thetaEnd = thetaStart + thetaLength;

        int ix, iy;
        int index = 0;

        List<int> triangles = new List<int>();

        List<Vector3> vertices = new List<Vector3>();
        List<Vector2> uvs = new List<Vector2>();

        List<List<int>> grid = new List<List<int>>();

        Mesh mesh = new Mesh();
        mesh.Clear();

        // generate vertices

        for (iy = 0; iy <= heightSegments; iy++)
        {

            List<int> verticesRow = new List<int>();

            float v = (float)iy / heightSegments;

            for (ix = 0; ix <= widthSegments; ix++)
            {

                float u = (float)ix / widthSegments;

                // vertex
                Vector3 vertex;
                vertex = new Vector3();
                vertex.x = -radius * Mathf.Cos(phiStart + u * phiLength) * Mathf.Sin(thetaStart + v * thetaLength);
                vertex.y = radius * Mathf.Cos(thetaStart + v * thetaLength);
                vertex.z = radius * Mathf.Sin(phiStart + u * phiLength) * Mathf.Sin(thetaStart + v * thetaLength);
                vertices.Add(vertex);

                // create grid
                verticesRow.Add(index++);
            }

            grid.Add(verticesRow);

        }

        // indices
        for (iy = 0; iy < heightSegments; iy++)
        {
            for (ix = 0; ix < widthSegments; ix++)
            {
                var a = grid[iy][ix + 1];
                var b = grid[iy][ix];
                var c = grid[iy + 1][ix];
                var d = grid[iy + 1][ix + 1];

                // The first row loses its top triangle only when the patch starts at the pole
                // (thetaStart 0).
                if (iy != 0 || thetaStart > 0)
                {
                    triangles.Add(a);
                    triangles.Add(b);
                    triangles.Add(d);
                }
                // The last row loses its bottom triangle only when the patch reaches the far pole;
                // with a 90 degree fill it keeps both, giving 50*50*2 - 50 = 4950 triangles.
                if (iy != heightSegments - 1 || thetaEnd < System.Math.PI)
                {
                    triangles.Add(b);
                    triangles.Add(c);
                    triangles.Add(d);
                }

            }
        }

        // build geometry
        Debug.Log("vertices.Count: " + vertices.Count);
        mesh.vertices = vertices.ToArray();
        Debug.Log("triangles.Count: " + triangles.Count);
        mesh.triangles = triangles.ToArray();

        List<Vector3> normals = new List<Vector3>();
        for (int i = 0; i < mesh.normals.Length; i++)
        {
			normals.Add( - mesh.normals[ i ] );
		}
        mesh.normals = normals.ToArray();

        mesh.RecalculateBounds();

        return mesh;
    }

    /// <summary>
    /// Adds the icons of this item's hotspots, links, actions and inputs to the request; markers
    /// without an icon add nothing.
    /// </summary>
    public void download_required_marker(CacheFileRequest request)
    {
        foreach (ElsatorHotspot hotspot in DataManager.get_instance().hotspots.Where(h => h.media == this))
        {
            if(hotspot.icon != null){
                request.merge(hotspot.icon, true);
            }
        }
        foreach (ElsatorLink hotspot in DataManager.get_instance().links.Where(h => h.media == this))
        {
            if(hotspot.icon != null){
                request.merge(hotspot.icon, true);
            }
        }
        foreach (ElsatorAction hotspot in DataManager.get_instance().actions.Where(h => h.media == this))
        {
            if(hotspot.icon != null){
                request.merge(hotspot.icon, true);
            }
        }
        foreach (ElsatorInput hotspot in DataManager.get_instance().inputs.Where(h => h.media == this))
        {
            if(hotspot.icon != null){
                request.merge(hotspot.icon, true);
            }
        }
    }

    /// <summary>
    /// Only flags this item's markers; on_update_markers_creation builds them later, one per frame.
    /// </summary>
    public void init_markers(GameObject parent, bool finder_mode)
    {
        foreach (ElsatorHotspot hotspot in DataManager.get_instance().hotspots.Where(h => h.media == this))
        {
            hotspot.set_should_create();
        }
        foreach (ElsatorLink hotspot in DataManager.get_instance().links.Where(h => h.media == this))
        {
            hotspot.set_should_create();
        }

        foreach (ElsatorAction hotspot in DataManager.get_instance().actions.Where(h => h.media == this))
        {
            hotspot.set_should_create();
        }

        foreach (ElsatorInput hotspot in DataManager.get_instance().inputs.Where(h => h.media == this))
        {
            hotspot.set_should_create();
        }
    }

    public void on_update_markers(elsator_cinema cinema)
    {
        if (!in_marker_creation)
        {
            on_update_markers_idle( cinema);
        }
        else
        {
            on_update_markers_creation(cinema);
        }
    }

    /// <summary>
    /// Sends the cinema's current time to every marker of this item and to the auto link, if any.
    /// </summary>
    public void on_update_markers_idle(elsator_cinema cinema)
    {
        foreach (ElsatorHotspot hotspot in DataManager.get_instance().hotspots.Where(h => h.media == this))
        {
            hotspot.update(cinema.get_current_time());
        }

        foreach (ElsatorLink hotspot in DataManager.get_instance().links.Where(h => h.media == this))
        {
            hotspot.update(cinema.get_current_time() );
        }

        foreach (ElsatorAction hotspot in DataManager.get_instance().actions.Where(h => h.media == this))
        {
            hotspot.update(cinema.get_current_time());
        }

        foreach (ElsatorInput hotspot in DataManager.get_instance().inputs.Where(h => h.media == this))
        {
            hotspot.update(cinema.get_current_time());
        }

        if (auto_link != null)
        {
            Debug.Log("auto_link updated");            
            auto_link.update(cinema.get_current_time() );
        }
    }

    /// <summary>
    /// Builds at most one marker per call, in the order hotspots, links, actions, inputs, then
    /// returns. Creation ends only on a frame when no marker of this item still reports
    /// is_should_create.
    /// </summary>
    public void on_update_markers_creation(elsator_cinema cinema)
    {
        GameObject parent = cinema.root_object;

        ElsatorHotspot hotspot = DataManager.get_instance().hotspots.Where(h => h.media == this && h.is_should_create()).FirstOrDefault();
        if (hotspot != null)
        {
            hotspot.create(parent);
            return;
        }

        ElsatorLink lb_hotspot = DataManager.get_instance().links.Where(h => h.media == this && h.is_should_create()).FirstOrDefault();
        if (lb_hotspot != null)
        {
            lb_hotspot.create(parent);
            return;
        }

        ElsatorAction action = DataManager.get_instance().actions.Where(h => h.media == this && h.is_should_create()).FirstOrDefault();
        if (action != null)
        {
            action.create(parent);
            return;
        }

        ElsatorInput input = DataManager.get_instance().inputs.Where(h => h.media == this && h.is_should_create()).FirstOrDefault();
        if (input != null)
        {
            input.create(parent);
            return;
        }

        in_marker_creation = false;
    }

    /// <summary>
    /// Flags this item's links whose destination is another item; links back to itself are skipped.
    /// </summary>
    public void on_start_preload()
    {
        foreach (ElsatorLink hotspot in DataManager.get_instance().links.Where(h => h.media == this))
        {
            if (hotspot != null && hotspot.destination != null && hotspot.destination != this)
            {
                hotspot.set_should_preload();
            }
        }
    }

    public void on_update_preload()
    {
        if (in_preloading)
        {
            on_upload_preload_worker();
        }
    }

    /// <summary>
    /// Each frame preloads the first flagged link from the whole link list; when none are left,
    /// preloading ends and marker work can begin.
    /// </summary>
    public void on_upload_preload_worker()
    {
        ElsatorLink link = DataManager.get_instance().links.FirstOrDefault(l => l.is_should_preload());
        if (link != null)
        {
            link.do_preload();
        }
        else
        {
            in_preloading = false;
        }
    }

    public void on_destroy_preload()
    {

    }

    /// <summary>
    /// Videos finish at once. Cubic layouts keep the callback and walk the renditions through
    /// recursive_preload, starting from the first; other images preload the main file and then call
    /// back.
    /// </summary>
    public void do_preload(System.Action callback)
    {
        // A video calls callback right away, without preloading.
        if (element == "video")
        {
            callback();
            return;
        }


        if (get_vr_type() == VRUtils.VRType.cubic_3d_sbs || get_vr_type() == VRUtils.VRType.cubic_3d_stack)
        {
            preload_complated_callback = callback;
            ElsatorFile live_file = renditions.FirstOrDefault();
            live_file.preload_async(recursive_preload, 0);
        }
        else
        {
            file.preload_async((next_index) =>
            {
                callback();
            }, 0);
        }
    }
    private System.Action preload_complated_callback;
    /// <summary>
    /// Preloads the rendition at the index given back by preload_async until that index reaches the
    /// rendition count, then calls the saved callback.
    /// </summary>
    private void recursive_preload(int next_index)
    {
        Debug.Log("preloading: " + next_index);
        if (next_index < renditions.Count)
        {
            ElsatorFile rendition = renditions[next_index];
            rendition.preload_async(recursive_preload, next_index);
        }
        else
        {
            if (preload_complated_callback != null)
            {
                preload_complated_callback();
            }
        }

    }
}
