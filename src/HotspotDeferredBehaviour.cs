/*
 * Base for hotspot elements that load content. Calls pass to an optional loading indicator, and
 * each element names the layout it belongs to.
 */
using UnityEngine;

public class HotspotDeferredBehaviour : MonoBehaviour
{
	public HotspotLoadingBehaviour loading;
	/// <summary>
	/// Subclasses compare this to the hotspot's layout to decide whether to show.
	/// </summary>
	public string layout = "default";

	/// <summary>
	/// Each forwarder does nothing when no indicator is set.
	/// </summary>
	public void loading_started()
	{
		if(loading != null)
		{
			loading.loading_started();
		}
	}

	public void loading_end()
	{
		if(loading != null)
		{
			loading.loading_end();
		}	
	}

	public void loading_progress(float v)
	{
		Debug.Log("loading_progress: "+v);
		if(loading != null)
		{
			loading.loading_progress(v);
		}
	}
}
