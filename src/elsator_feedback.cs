

/*
 * Feedback screen. On start it registers the send handler, finds the loading icon and send button,
 * and hides the icon. Sending reads the text field; non-empty text is stored on Core, the icon
 * replaces the button, the text goes to Parse when an installation exists, and a timer starts.
 * After one second on_update opens the completion screen, whether or not the save finished.
 */
using UnityEngine;
using UnityEngine.UI;

using Parse;

public class elsator_feedback : elsator_base
{
	private GameObject loading_icon;
	private GameObject on_feedback_send_button;
	private bool send_clicked = false;
	private int send_clicked_time = 0;

	public override void on_awake()
	{
		base.on_awake();
	}

	public override void on_start()
	{
		base.on_start();

		init();
	}
	public override void on_update()
	{
		base.on_update();

		// Waits over 1000 ms from the click; send_clicked is cleared first so navigation happens
		// once.
		if (send_clicked && TimeUtils.elapsed_in_milliseconds(send_clicked_time) > 1000) {
			send_clicked = false;
			this.next();
		}
	}

	private void init()
	{
		init_events();
		init_game_objects();
	}

	private void init_events()
	{
		EventManager.get_instance().add_callback("on_feedback_send", on_feedback_send);
	}

	private void init_game_objects()
	{
		loading_icon = GameObject.Find("loading");
		on_feedback_send_button = GameObject.Find("on_feedback_send");
		loading_icon.SetActive(false);
	}

	public void on_feedback_send(object data)
	{
		Core.get_instance().active_feedback_text = GameObject.Find("feedback_text").GetComponent<Text>().text;
		// Empty text does nothing, but it is still stored on Core.
		if (Core.get_instance().active_feedback_text != string.Empty) {
			loading_icon.SetActive(true);
			on_feedback_send_button.SetActive(false);
			string message_value = Core.get_instance().active_feedback_text;
			if (ParseInstallation.CurrentInstallation != null) {
				save_to_parse(Core.get_instance().active_feedback_text);
			}
			send_clicked = true;
			send_clicked_time = TimeUtils.now_in_milliseconds();
		}
	}

	private void next()
	{
		Router.get_instance().nagivate("elsator_feedback_completed");
	}

	private void save_to_parse(string message)
	{
		var item = new ParseObject("Feedback");
		item["message"] = message;
		item["installation"] = ParseInstallation.CurrentInstallation;
		item["fixed"] = false;
		// The save result is only logged; navigation does not wait for it.
		item.SaveAsync().ContinueWith(t =>
		{
			if (t.IsFaulted) {
				Debug.LogError("not saved: " + t.Exception.GetBaseException().Message);
			} else {
				Debug.Log("saved");
			}
		});
	}
}
