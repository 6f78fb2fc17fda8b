/*
 * Shows the same kind of timed sponsor screen, but its link, image, duration and texts come from
 * an ElravexAd fetched by key from ElravexAdManager. Start fires on_next when offline; otherwise
 * it calls ElravexAdManager.update. Update then polls the manager every frame until is_ready,
 * looks the ad up once, and goes to on_next if the ad is missing or disabled. An enabled ad has
 * its link verified, with safe_url as the fallback, and its image loaded onto the ad button. Once
 * verified, Update shows the button and runs the countdown until on_next sets in_next.
 */
using UnityEngine;
using UnityEngine.UI;

public class builtin_advertisement_online : MonoBehaviour {
    private ElravexAd ad = null;

	private bool advertiesement_displayed = false;

	private Text time_to_skip_text;

	private GameObject advertisement_skip_button;
	private GameObject advertisement_button;
	private GameObject loading;

	/// <summary>
	/// Guards update_ad_manager so the ad lookup, verification and image load happen only once.
	/// </summary>
	private bool verify_started = false;
	private bool url_verified = false;
	private ActionFromUrl action_from_url;
	private bool advertisement_start = false;

	private bool in_next = false;

	private int advertisement_start_time = 0;

	public string ad_key = "com.elravex.elsator";

	/// <summary>
	/// The link opened on click: ad.url, or ad.safe_url after a failed check.
	/// </summary>
	private string ad_url = string.Empty;


	public string on_next_event_name = string.Empty;
	public string on_next_level_name = string.Empty;

	// Use this for initialization
	public void Start () {
        GoogleAnalytics.get_instance().LogScreen("on_advertisement_displayed");
        init();
        init_events();
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			EventManager.get_instance().execute("on_next", null);
		} else {
			ElravexAdManager.update ();
		}
	}
	public void Update () {
		// This runs before the in_next check, so the manager keeps being polled even after moving
		// on.
		update_ad_manager ();
		if (in_next)
			return;
        if (advertisement_start) {
            update_advertisement();
        } else if (url_verified) {
            advertisement_start = true;
            loading.SetActive(false);
            advertisement_button.SetActive(true);
        }
    }

	private void update_ad_manager() {
		if (ElravexAdManager.is_ready () && !verify_started) {
			verify_started = true;
			ad = ElravexAdManager.get_ad (ad_key);
			// A missing or disabled ad leaves url_verified false, so the countdown never starts
			// and only on_next runs.
			if (ad == null || !ad.enabled) {
				EventManager.get_instance().execute("on_next", null);
			} else {
				ad_url = ad.url;
				verify_url();
				load_image();
			}
		}
	}

    private void init()
    {
        advertisement_skip_button = GameObject.Find("on_next");
        advertisement_skip_button.SetActive(false);
        advertisement_button = GameObject.Find("on_advertisement_click");
        advertisement_button.SetActive(false);
        time_to_skip_text = GameObject.Find("time_to_skip_text").GetComponent<Text>();
        loading = GameObject.Find("loading");
    }

    private void init_events()
    {
        EventManager.get_instance().add_callback("on_next", on_next);
        EventManager.get_instance().add_callback("on_advertisement_click", on_advertisement_click);
    }

    private void verify_url()
    {
        if (ad.verify_url)
        {
            ActionFromUrl.run(ad.url, (WWW w)=>{
				// A null result counts as a failure and falls back to safe_url.
				if((w != null && w.error == null)) {
					url_verified = true;
					loading.SetActive(false);
				} else {
					ad_url = ad.safe_url;
					url_verified = true;
				}
			});
        } else {
            url_verified = true;
        }
    }

    private void load_image()
    {
		// The image loader is attached to the ad button at runtime and given only the ad's image
		// URL.
		RawImageLoadFromUrl raw_image_load = advertisement_button.AddComponent<RawImageLoadFromUrl>();
		raw_image_load.url = ad.image_url;
    }

    private void update_advertisement()
    {
        if (in_next)
            return;
        if (!advertiesement_displayed)
        {
            advertiesement_displayed = true;
            advertisement_start_time = TimeUtils.now_in_milliseconds();
        }
        // The duration comes from the ad: 3200 ms shows 3 seconds at first and reaches the skip
        // stage after more than 2200 ms.
        int delta = ad.duration_ms - TimeUtils.elapsed_in_milliseconds(advertisement_start_time);
        int duration_sec = delta / 1000;
        if (duration_sec < 1)
        {
            advertisement_skip_button.SetActive(true);
            // The skip text is the ad's pre_message followed by its start_message.
            time_to_skip_text.text = ad.pre_message + ad.start_message;
			if(ad.auto_transition) {
				EventManager.get_instance().execute("on_next", null);
			}
        }
        else
        {
            time_to_skip_text.text = ad.pre_message + ad.text_message + duration_sec.ToString() + " seconds";
        }
    }

    public void on_next(object data)
    {
        advertisement_skip_button.SetActive(false);
        advertisement_button.SetActive(false);
        loading.SetActive(true);

        // ad is still null when on_next runs from the offline path or before the lookup, so the
        // text is then left unchanged.
        if (ad != null)
        {
            time_to_skip_text.text = ad.next_message;
        }

        in_next = true;

        // An event name takes precedence over a level name.
        if (on_next_event_name != string.Empty)
        {
            EventManager.get_instance().execute(on_next_event_name, null);
        }
        else if (on_next_level_name != string.Empty)
        {
            Router.get_instance().nagivate(on_next_level_name);
        }
    }

    public void on_advertisement_click(object data)
    {
        Application.OpenURL(ad_url);
    }
}
