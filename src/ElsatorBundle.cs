/*
 * Loads the content bundle text and hands it to DataManager. Online, it fetches the bundle from
 * the CDN, caches the raw text in bundle.txt and marks the data manager ready. Offline, it reads
 * that cache or falls back to the built-in customizations. A separate path posts for a project's
 * latest bundle; once DataManager reports initialized, on_update ensures the files and moves to
 * the first media link or home.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Threading.Tasks;

[Serializable]
public class ElsatorBundle {
	/// <summary>
	/// Holds the last bundle text, shared by the online, cache and dynamic init paths.
	/// </summary>
	public static string raw_result = string.Empty;
	private static string bundle_cache_name = "bundle.txt";

	public static string bundle_hash = string.Empty;

    public string _id = string.Empty;

	public int user_grade;

	public string version_timestamp = string.Empty;
	public string version_viewer = string.Empty;
	public string version_app = string.Empty;

	public ElsatorBundleData data;

	public static void update_with_using_cache(string bundle_hash)
	{		
        // The hash is stored first because to_url builds the address from it.
        ElsatorBundle.bundle_hash = bundle_hash;

		Debug.Log (Application.internetReachability);

		if (Application.internetReachability == NetworkReachability.NotReachable) 
		{
			update_offline (true);
		} 
		else 
		{
			update_online ();		
		}
	}

    public static string to_url()
    {
        // The UTC timestamp query makes every request address different.
        return Core.get_instance().get_cdn_url() + "/bundles/" + bundle_hash + "?" + DateUtils.to_safe_string(DateTime.UtcNow);
    }

	private static Task<string> update_online()
	{
        string url = to_url();

		return HttpTask.get_async(url).ContinueWith((t) => 
        {
			Debug.Log (t);

			// On failure the app switches to offline mode but still marks ready, so initialization
			// goes ahead; raw_result keeps whatever value it had before.
			if (t.Exception != null) 
            {
				Core.get_instance ().offline = true;
				DataManager.get_instance().ready_to_initialize = true;
				Debug.Log (t.Exception.ToString ());
			} 
            else 
            {
				raw_result = t.Result;

				// Caching before marking ready lets a later offline start read this bundle.
				save_to_cache ();

				DataManager.get_instance().ready_to_initialize = true;
			}

			return t;
		}).Unwrap();
	}

	private static void save_to_cache()
	{		
		file_io_unity.get_instance ().WriteText (bundle_cache_name, raw_result);
	}

	private static void load_from_cache()
	{
		raw_result = file_io_unity.get_instance ().ReadText (bundle_cache_name);
	}

	private static bool cache_exist()
	{
		return file_io_unity.get_instance ().Exists (bundle_cache_name);
	}

	public static void update_offline(bool transition_to_home = true)
	{
		Debug.Log ("update_offline");

		if (ElsatorBundle.cache_exist ()) 
		{
			Debug.Log ("cache exist");

			ElsatorBundle.load_from_cache ();
			ElsatorBundle.update_with_dynamic ();
		} 
		else 
		{
			Debug.Log ("no cache");

			DataManager.get_instance().init_customizes ();

			if (transition_to_home) 
			{
				EventManager.get_instance ().execute ("on_home", null);
			}
		}
	}
		
	public static void init_customizes()
	{
		// Offline, the cached text is read through update_offline; online, the raw_result already
		// in memory is used.
		if(Core.get_instance().is_offline ())
		{
			ElsatorBundle.update_offline ();
		} 
		else 
		{
			ElsatorBundle.update_with_dynamic ();
		}
	}

	private static void update_with_dynamic ()
	{
		DataManager.get_instance ().init_customizes_with_bundle (raw_result);
	}



	public static bool updating = false;

	public static void update_with_latest_online_bundle(string project_id)
	{
		updating = false;
		Debug.Log ("update_with_latest_online_bundle " + updating);

		if (updating == false) 
		{
			updating = true;
			DataManager.get_instance ().initialized = false;

			Dictionary<string, string> postDict = new Dictionary<string, string> ();
			postDict ["project_id"] = project_id;
	
			ApiManager.get_instance ().post ("api/bundle/get_latest", postDict, (bundle) => 
			{
				Debug.Log ("Done: " + bundle);
				DataManager.get_instance ().init_customizes_with_bundle (bundle);
			});
		}
	}

	/// <summary>
	/// Meant to be polled. It acts once per update request, after DataManager finishes
	/// initializing, and then clears updating.
	/// </summary>
	public static void on_update()
	{
		if (updating && DataManager.get_instance ().initialized) 
		{
			Debug.Log ("DataManager.get_instance ().initialized ");
			updating = false;

			DataManager.get_instance().ensure_files ();

            if (elsator_cinema.active != null)
            {
                elsator_cinema.active.add_link_to_first_media();
            }
            else
            {
                Core.get_instance().to_home(false);
            }
		} 
	}		
}
