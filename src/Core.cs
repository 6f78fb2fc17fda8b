using System;
using System.Collections.Generic;
using UnityEngine;
using simple_json;

/// <summary>
/// The viewer's state and settings (Resources/Settings.json), shared by every screen.
/// </summary>
public class Core
{
	// settings
	public string app_id = string.Empty;
	public string platform = string.Empty;
	public string version_app = string.Empty;
	public string bundle_hash = string.Empty;
	public string api_endpoint = string.Empty;
	public string cdn_url = string.Empty;
	public string analytics_url = string.Empty;
	public string storage_url = string.Empty;
	public string storage_bucket = string.Empty;
	public string ad_list_url = string.Empty;
	public string parse_application_id = string.Empty;
	public string parse_server_url = string.Empty;
	public bool dynamic;
	public bool editor_mode;
	public bool skip_home;

	/// <summary>
	/// Set when the bundle could not be fetched; the app then runs on its cache.
	/// </summary>
	public bool offline = false;

	public CacheFileManager cache_file_manager;

	// kept in CoreStorable
	public string current_finder_path = string.Empty;
	public VRUtils.VRHeadTrakingMode headtracking_mode;
	public float fov = 90.0f;
	public bool use_distortion_correction = false;
	public bool use_sticky_screen = false;

	// viewer modes
	public bool dual_view = false;
	public bool english = true;
	public bool audio_commentary = true;
	public bool enable_on_about = true;
	public bool enable_label_in_list = true;
	public bool enable_reverse_direction_by_default = false;
	public bool display_circle_by_default = true;
	public bool display_circle_center = false;
	public float stereo_distance = 0.0f;
	public int user_grade;

	// the media being shown
	public string active_movie_path = string.Empty;
	public VRUtils.VRType active_player_mode;
	public bool active_shared_movie = false;
	public int active_elsator_scene_level_id = 2;
	public ElsatorCategoryLevel active_category;
	public file_finder active_file_finder;
	public string active_feedback_text = string.Empty;

	// hotspot and overlay panels
	public float hotspot_visiblity = 0.0f;
	public string hotspot_text = string.Empty;
	public string hotspot_image = string.Empty;
	public string hotspot_audio = string.Empty;
	public float overlay_visibility = 0.0f;
	public string overlay_text = string.Empty;
	public HotspotAudioBehaviour active_hotspot_audio;
	public List<HotspotRawimageBehaviour> active_hotspot_rawimages = new List<HotspotRawimageBehaviour>();
	public List<HotspotVideoBehaviour> active_hotspot_videos = new List<HotspotVideoBehaviour>();
	public List<HotspotTextBehaviour> active_hotspot_texts = new List<HotspotTextBehaviour>();

	public FocusBehaviour focus_behaviour;

	/// <summary>
	/// Called by the screen when a controller press hits nothing.
	/// </summary>
	public Action on_click_none_callback;

	// theme tables read by ApplyTheme, by key
	public Dictionary<string, Color> colors = new Dictionary<string, Color>();
	public Dictionary<string, Color> text_colors = new Dictionary<string, Color>();
	public Dictionary<string, Font> fonts = new Dictionary<string, Font>();

	protected static Core instance = null;

	private Core() {}

	/// <summary>
	/// Made from the settings file, whose values fill the fields of the same names.
	/// </summary>
	public static Core get_instance()
	{
		if (instance == null) {
			instance = JsonFill.create_from_resource<Core>("Settings");
			instance.cache_file_manager = new CacheFileManager();
			// Headsets other than Cardboard always show one image per eye.
			instance.dual_view = instance.is_vr() && !instance.is_googlevr();
		}
		return instance;
	}

	public string persistent_data_path { get { return Application.persistentDataPath; } }
	public string temporary_cache_path { get { return Application.temporaryCachePath; } }
	public string streaming_assets_path { get { return Application.streamingAssetsPath; } }

	/// <summary>
	/// Head tracking by the device's sensors; without it the view is turned by touch.
	/// </summary>
	public bool gyro { get { return headtracking_mode != VRUtils.VRHeadTrakingMode.Nothing; } }

	public bool is_vive() { return platform == "vive"; }
	public bool is_daydream() { return platform == "daydream"; }
	public bool is_gearvr() { return platform == "gearvr"; }
	/// <summary>
	/// Google VR: Cardboard ("cardboard") or the plain SDK build ("googlevr").
	/// </summary>
	public bool is_googlevr() { return platform == "cardboard" || platform == "googlevr"; }
	public bool is_vr() { return is_vive() || is_daydream() || is_gearvr() || is_googlevr(); }

	/// <summary>
	/// Cardboard builds switch VR on and off with the dual view setting.
	/// </summary>
	public bool is_support_google_cardboard_qr_code() { return is_googlevr(); }

	/// <summary>
	/// One screen serves both eyes through a stereo shader (Daydream and Vive).
	/// </summary>
	public bool use_shader_dual() { return is_daydream() || is_vive(); }

	public bool is_offline()
	{
		return offline || Application.internetReachability == NetworkReachability.NotReachable;
	}

	public bool is_dynamic() { return dynamic; }
	public bool is_editor_mode() { return editor_mode; }
	public bool skip_home_enabled() { return skip_home; }

	public bool has_external_storage()
	{
		return file_io_unity.get_instance().get_external_storage_path() != string.Empty;
	}

	public string get_cdn_url()
	{
		return cdn_url;
	}

	public void save_storable()
	{
		new CoreStorable().save();
	}

	/// <summary>
	/// Goes to the home template's scene. With first_media the viewer restarts at the first media
	/// next time; otherwise it resumes the media it left.
	/// </summary>
	public void to_home(bool first_media)
	{
		if (first_media) {
			ElsatorMedia.active_media = ElsatorMedia.get_first();
		}
		Router.get_instance().nagivate(ElsatorTemplateLevel.get_home_template().scene_name);
	}

	/// <summary>
	/// Home screens start from a clean viewer: no hotspot, overlay or click handler left over.
	/// </summary>
	public void reset_settings()
	{
		reset_link_and_hotspot();
		init_hotspot();
	}

	/// <summary>
	/// Hides the shared hotspot and overlay panels and detaches them from the previous media.
	/// </summary>
	public void reset_link_and_hotspot()
	{
		hotspot_visiblity = 0.0f;
		hotspot_text = string.Empty;
		hotspot_image = string.Empty;
		hotspot_audio = string.Empty;
		overlay_visibility = 0.0f;
		overlay_text = string.Empty;
		on_click_none_callback = null;

		if (active_hotspot_audio != null) {
			active_hotspot_audio.hotspot = null;
		}
		active_hotspot_rawimages.ForEach(p => p.hotspot = null);
		active_hotspot_videos.ForEach(p => p.hotspot = null);
		active_hotspot_texts.ForEach(p => p.hotspot = null);
	}

	/// <summary>
	/// Finds the shared hotspot panels of the loaded scene.
	/// </summary>
	public void init_hotspot()
	{
		active_hotspot_audio = UnityEngine.Object.FindObjectOfType<HotspotAudioBehaviour>();
		active_hotspot_rawimages = new List<HotspotRawimageBehaviour>(UnityEngine.Object.FindObjectsOfType<HotspotRawimageBehaviour>());
		active_hotspot_videos = new List<HotspotVideoBehaviour>(UnityEngine.Object.FindObjectsOfType<HotspotVideoBehaviour>());
		active_hotspot_texts = new List<HotspotTextBehaviour>(UnityEngine.Object.FindObjectsOfType<HotspotTextBehaviour>());
	}
}
