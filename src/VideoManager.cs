/*
 * Singleton front end for video playback and zip extraction. load_and_play hands the request to
 * EasyMovieTextureManager when branding text 272 reads aaavr_compatible, and to AVProVideoManager
 * otherwise. extract_zip starts extraction in an Android Java plugin. extract_zip_update must then
 * be called repeatedly to copy the plugin's progress and completion fields and to fire the
 * callback.
 */
using UnityEngine;

public class VideoManager {

	protected static VideoManager instance = null;

    private UnityEngine.AndroidJavaClass plugin_class;

    private System.Action extract_zip_callback;

    public bool extract_zip_started = false;

    public int extract_zip_progress = 0;

    public bool extract_zip_completed = false;

    private VideoManager () {
        plugin_class = new UnityEngine.AndroidJavaClass("co.elsator.elsatorutils.ElsaTorUtils");
    }

    public void load_and_play(string path, bool loop = true, bool autoplay = true, GameObject target = null, bool white = false, bool use_spatial = false) {
        if (ElsatorBranding.get_text(272, false) == "aaavr_compatible") {
            EasyMovieTextureManager.get_instance().load_and_play(path, loop, autoplay, target, white, use_spatial);
        } else {
            AVProVideoManager.get_instance().load_and_play(path, loop, autoplay, target, white, use_spatial);
        }
    }

    public void extract_zip(string zip_file_path, string file_name, string output_folder_path, System.Action callback) {

        // A call during a running extraction only logs here and then carries on, resetting the
        // state and replacing the stored callback, so only the latest caller is notified.
        if (extract_zip_started) {
            Debug.Log("Other zipping is in progress");
        }

        if (plugin_class == null) {
            return;
        }

        extract_zip_callback = callback;

        extract_zip_started = true;
        extract_zip_progress = 0;
        extract_zip_completed = false;

        plugin_class.CallStatic("extract_zip", zip_file_path, file_name, output_folder_path);
    }

    public void extract_zip_update() {

        if (plugin_class == null) {
            return;
        }

        if (extract_zip_started) {
            extract_zip_completed = plugin_class.GetStatic<bool>("extract_zip_completed");
            extract_zip_progress = plugin_class.GetStatic<int>("extract_zip_progress");

            // On completion, started is cleared first, so the callback fires once even if update
            // keeps being called.
            if (extract_zip_completed) {
                extract_zip_started = false;
                if (extract_zip_callback != null) {
                    extract_zip_callback();
                }
            }
        }
    }

	public static VideoManager get_instance() {
		if (instance == null) {
			instance = new VideoManager();
		}
		return instance;
    }
}
