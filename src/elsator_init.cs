using System.Reflection;
using UnityEngine;

/// <summary>
/// Script of the first scene, "parse_init": initialises the backend, the settings and the
/// managers, registers the global events, loads the bundle, then moves on to the download
/// dialog, the download screen or home.
/// </summary>
public class elsator_init : parse_base
{
	public override void on_awake()
	{
		// Before parse_base.on_start, which sends an uninitialised viewer back to this scene.
		if (!ParseUtils.get_instance().is_initailzed()) {
			ParseUtils.get_instance().init();
		}
	}

	public override void on_start()
	{
		base.on_start();
		add_loading();

		// Loaded again after starting up: nothing to do but go on.
		if (DataManager.get_instance().initialized) {
			on_success_level = ElsatorTemplateLevel.get_home_template().scene_name;
			status = ParseStatus.Success;
			return;
		}

		CoreStorable.load().populate();
		DataManager.get_instance().init();
		Core.get_instance().active_category = ElsatorCategoryLevel.get_finder_category();
		LoggingManager.get_instance().init();
		ApiManager.get_instance().init(Core.get_instance().api_endpoint);
		init_events();

		// Without network this initialises from the cache at once.
		ElsatorBundle.update_with_using_cache(Core.get_instance().bundle_hash);
	}

	private void init_events()
	{
		EventManager.get_instance().add_callback("on_home", (d) => {
			// Answering the start-up dialog (DataManager's request) goes on here: once the network
			// is accepted, the files of folders and brandings are fetched before home.
			CacheFileRequest request = DataManager.get_instance().download_required();
			if (Application.loadedLevelName == "elsator_next_dialog" && Core.get_instance().cache_file_manager.allow_career_network && request.required) {
				CacheFileRequest.active_request = request;
				Router.get_instance().nagivate("elsator_next_download");
				return;
			}
			Core.get_instance().to_home(false);
		});

		// UI items named so carry their model in an InstanceHolder.
		EventManager.get_instance().add_callback("on_focus_button_pressed", (d) => {
			GameObject go = d as GameObject;
			object instance = go.GetComponent<InstanceHolder>().instance;
			MethodInfo method = instance.GetType().GetMethod("on_focus_button_pressed");
			if (method != null) {
				method.Invoke(instance, new object[] { go });
			}
		});

		EventManager.get_instance().add_callback("on_path_changed", ElsatorMovie.on_path_changed);
	}

	public override void on_update()
	{
		base.on_update();

		DataManager data = DataManager.get_instance();
		if (status != ParseStatus.Doing || !(data.ready_to_initialize || data.initialized)) {
			return;
		}
		status = ParseStatus.Finished;

		if (!data.initialized) {
			ElsatorBundle.init_customizes();
		}
		ConfigManager.get_instance().init();

		// Only a bundle (fetched or cached) sets initialize_started; the built-in content is used
		// when there is none, and ElsatorBundle.update_offline has then already fired on_home.
		if (data.initialize_started) {
			on_success_level = next_level();
			status = ParseStatus.Success;
		}
	}

	/// <summary>
	/// Files of folders and brandings are fetched first, after asking when on a mobile network;
	/// both screens fire on_home when done or cancelled.
	/// </summary>
	private string next_level()
	{
		DataManager data = DataManager.get_instance();
		// Also offline: checking what is needed registers the files an earlier run left in the cache.
		CacheFileRequest request = data.download_required();
		if (!Core.get_instance().is_offline()) {
			if (data.dialog_required()) {
				CacheFileRequest.active_request = request;
				return "elsator_next_dialog";
			}
			if (request.required) {
				CacheFileRequest.active_request = request;
				return "elsator_next_download";
			}
		}
		return ElsatorTemplateLevel.get_home_template().scene_name;
	}
}
