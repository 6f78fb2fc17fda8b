/// <summary>
/// One entry of the ad list (ElravexAdManager): the image shown, where a click goes, how long
/// before skipping is offered and the texts around it.
/// </summary>
public class ElravexAd
{
	public string ad_key = string.Empty;
	public bool enabled = false;
	public string url = string.Empty;
	/// <summary>
	/// When set, url is checked first and safe_url is opened instead if it cannot be reached.
	/// </summary>
	public bool verify_url = false;
	public string safe_url = string.Empty;
	public string image_url = string.Empty;
	public int duration_ms = 0;
	/// <summary>
	/// Moves on by itself once the duration is over.
	/// </summary>
	public bool auto_transition = false;
	public string pre_message = string.Empty;
	public string text_message = string.Empty;
	public string start_message = string.Empty;
	public string next_message = string.Empty;
}
