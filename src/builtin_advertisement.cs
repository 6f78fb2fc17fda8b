/*
 * Shows a timed sponsor screen, then moves on to a configured event or level. Start finds the UI
 * objects by name, registers the on_next and on_advertisement_click callbacks and checks the
 * network; when offline it goes straight to on_next. Otherwise the ad link is verified, with
 * safe_url as the fallback on error. The url_verified flag set in that callback lets Update reveal
 * the ad button and start the countdown on a later frame. When under one second remains, the skip
 * button appears, and with auto_transition on_next fires, whose in_next flag stops further
 * countdown updates.
 */
using UnityEngine;
using UnityEngine.UI;

public class builtin_advertisement : MonoBehaviour {

	private bool advertiesement_displayed = false;

	private Text time_to_skip_text;

	private GameObject advertisement_skip_button;
	private GameObject advertisement_button;
	private GameObject loading;

	private bool url_verified = false;
	private ActionFromUrl action_from_url;
	private bool advertisement_start = false;

	private bool in_next = false;

	/// <summary>
	/// Set once, on the first countdown frame, not when the scene starts.
	/// </summary>
	private int advertisement_start_time = 0;

	private string pre_message = "Sponsor advertisement";
	private string text_message = ": You can skip this ad in ";
	private string start_message = "You can skip advertisement";
	private string next_message = "App starts shortly";

	public bool verify_url = true;
	public string url = string.Empty;
	public string safe_url = string.Empty;

	public string on_next_event_name = string.Empty;
	public string on_next_level_name = string.Empty;

	/// <summary>
	/// With 5500 the first countdown frame shows 5 seconds, and the skip stage begins once more
	/// than 4500 ms have passed.
	/// </summary>
	public int duration_ms = 5500;
	public bool auto_transition = true;

	// Use this for initialization
	public void Start () {
		GoogleAnalytics.get_instance ().LogScreen ("on_advertisement_displayed");
		init ();
		init_events ();
		init_network ();
	}

	// Update is called once per frame
	public void Update () {
		if (advertisement_start) {
			update_advertisement ();
		} else if (url_verified) {
			advertisement_start = true;
			loading.SetActive (false);
			advertisement_button.SetActive (true);
		}
	}

	private void init() {
		advertisement_skip_button = GameObject.Find ("on_next");
		advertisement_skip_button.SetActive (false);
		advertisement_button = GameObject.Find ("on_advertisement_click");
		advertisement_button.SetActive (false);
		time_to_skip_text = GameObject.Find ("time_to_skip_text").GetComponent<Text> ();
		time_to_skip_text.text = text_message;
		loading = GameObject.Find ("loading");
	}

	private void init_events() {
		EventManager.get_instance ().add_callback ("on_next", on_next);
		EventManager.get_instance ().add_callback ("on_advertisement_click", on_advertisement_click);
	}

	private void init_network() {
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			EventManager.get_instance ().execute ("on_next", null);
		} else {
			if (verify_url) {
				ActionFromUrl.run (url, (WWW w) => {
					// On success loading is hidden at once; on failure safe_url replaces url, so a
					// click opens the fallback link.
					if((w.error == null)) {
						url_verified = true;
						loading.SetActive(false);
					} else {
						url = safe_url;
						url_verified = true;
					}
				});
			} else {
				url_verified = true;
			}
		}
	}

	private void update_advertisement() {
		if (in_next)
			return;
		if(!advertiesement_displayed) {
			advertiesement_displayed = true;
			advertisement_start_time = TimeUtils.now_in_milliseconds ();
		}
		int delta = duration_ms - TimeUtils.elapsed_in_milliseconds (advertisement_start_time);
		// Integer division truncates: a delta of 4900 gives 4, and any delta under 1000, negative
		// ones too, gives 0 and ends the countdown.
		int duration_sec = delta / 1000;
		if (duration_sec < 1) {
			advertisement_skip_button.SetActive (true);
			time_to_skip_text.text = start_message;
			if (auto_transition) {
				// This fires only once, because on_next sets in_next and later updates return
				// early.
				EventManager.get_instance ().execute ("on_next", null);
			}
		} else {
			time_to_skip_text.text = pre_message + text_message + duration_sec.ToString () + " seconds";
		}
	}

	public void on_next(object data) {
		advertisement_skip_button.SetActive (false);
		advertisement_button.SetActive (false);
		loading.SetActive (true);
		time_to_skip_text.text = next_message;
		in_next = true;

		// An event name takes precedence over a level name; with both empty only the UI changes.
		if (on_next_event_name != string.Empty) {
			EventManager.get_instance ().execute (on_next_event_name, null);
		} else if (on_next_level_name != string.Empty) {
			Router.get_instance ().nagivate (on_next_level_name);
		}
	}

	public void on_advertisement_click(object data) {
		Application.OpenURL (url);
	}
}
