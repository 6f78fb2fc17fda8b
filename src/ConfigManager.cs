/*
 * Holds the app configuration fetched from the platform API in a lazily created singleton. init
 * posts the first task's package hash to api/platform/app_config. When the JSON reply parses, init
 * stores the AppConfig inside its data wrapper. get_app_config returns a default instance until
 * that happens, and returns null if init has never run.
 */
using System.Collections.Generic;
using simple_json;
using UnityEngine;

public class ConfigManager {

	protected static ConfigManager instance = null;

    public ConfigManager.AppConfig app_config;

    protected ConfigManager.AppConfig default_app_config;

    private ConfigManager ()
    {
    }

    public void init (System.Action after_callback = null)
    {
        default_app_config = new ConfigManager.AppConfig();

        Dictionary<string,string> post_data = new Dictionary<string, string>();
        // Requires DataManager to hold at least one task, because the first task's package_hash is
        // what the server receives.
        post_data["package_hash"] = DataManager.get_instance().tasks[0].package_hash;
        ApiManager.get_instance().post("api/platform/app_config", post_data, (string result) =>
        {
            var t = JsonFill.create<ConfigManager.AppConfigReader>(result);
            // A reply that doesn't parse leaves app_config as it was, which is null on the first
            // call, and after_callback still runs.
            if (t != null)
            {
                app_config = t.data;
            }

            Debug.Log("ConfigManager: " + result);
            Debug.Log("app_config: " + (app_config != null ? app_config.logging_api_url : string.Empty));

            if (after_callback != null)
            {
                after_callback();
            }
        });
    }

    public ConfigManager.AppConfig get_app_config(bool return_default_if_null = true)
    {
        if (app_config != null) {
            return app_config;
        }
        return default_app_config;
    }

	public static ConfigManager get_instance() {
		if (instance == null) {
			instance = new ConfigManager();
		}
		return instance;
	}

    public class AppConfig
    {
        public bool enable_event_tracking;

        public bool force_no_request;

        public bool force_downgrade;

        public bool max_enduser;

        public bool max_datapoint;

        public bool max_prediction;

        public bool max_local_file_access;

        public string logging_api_url = string.Empty;

        public string answer_api_url = string.Empty;

        public string remote_api_url = string.Empty;

        public string package_hash = string.Empty;

        public int grade = 10;
    }

    public class AppConfigReader
    {
        public AppConfig data;
    }
}
