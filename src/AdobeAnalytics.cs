using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Page views sent to the analytics URL of the settings (analytics_url + "/adobe").
/// </summary>
public class AdobeAnalytics
{
	protected static AdobeAnalytics instance = null;

	private AdobeAnalytics()
	{
	}

	public static AdobeAnalytics get_instance()
	{
		if (instance == null)
		{
			instance = new AdobeAnalytics();
		}
		return instance;
	}

	/// <summary>
	/// screen_name is the branding's report name; page is the item's page.
	/// </summary>
	public void LogScreen(string page, string screen_name)
	{
		GoogleAnalytics.send_hit("adobe", new Dictionary<string, string> {
			{ "page", page }, { "screen_name", screen_name }, { "vid", SystemInfo.deviceUniqueIdentifier },
			{ "app", Core.get_instance().app_id }, { "version", Core.get_instance().version_app } });
	}
}
