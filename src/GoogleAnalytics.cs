using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Screen hits sent to the analytics URL of the settings (analytics_url + "/google").
/// </summary>
public class GoogleAnalytics
{
	protected static GoogleAnalytics instance = null;

	private GoogleAnalytics()
	{
	}

	public static GoogleAnalytics get_instance()
	{
		if (instance == null)
		{
			instance = new GoogleAnalytics();
		}
		return instance;
	}

	public void LogScreen(string page)
	{
		LogScreen(page, string.Empty, string.Empty, string.Empty, Core.get_instance().version_app);
	}

	/// <summary>
	/// screen_name is the branding's screen name (level 83) or the internal tracking code;
	/// app_name, app_id and app_version go with the hit as given.
	/// </summary>
	public void LogScreen(string page, string screen_name, string app_name, string app_id, string app_version)
	{
		send_hit("google", new Dictionary<string, string> {
			{ "page", page }, { "screen_name", screen_name }, { "cid", SystemInfo.deviceUniqueIdentifier },
			{ "an", app_name }, { "aid", app_id }, { "av", app_version }, { "app", Core.get_instance().app_id } });
	}

	/// <summary>
	/// GET analytics_url/kind?fields, fire and forget; a failure is only logged.
	/// </summary>
	public static void send_hit(string kind, Dictionary<string, string> fields)
	{
		string query = string.Join("&", fields.Select(f => f.Key + "=" + Uri.EscapeDataString(f.Value ?? string.Empty)));
		HttpTask.get_async(Core.get_instance().analytics_url + "/" + kind + "?" + query).ContinueWith(t =>
		{
			if (t.Exception != null)
			{
				Debug.Log(kind + " analytics: " + t.Exception.InnerException.Message);
			}
		});
	}
}
