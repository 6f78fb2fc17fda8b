/*
 * Shows the feedback text stored on Core by the feedback screen in the feedback_result_text label
 * on start.
 */
using UnityEngine;
using UnityEngine.UI;

public class elsator_feedback_completed : elsator_base
{
	public override void on_awake()
	{
		base.on_awake();
	}

	public override void on_start()
	{
		base.on_start();

		init();
	}

	private void init()
	{
		init_text();
	}

	private void init_text()
	{
		GameObject obj = GameObject.Find("feedback_result_text");
		Text text = obj.GetComponent<Text>();
		text.text = Core.get_instance().active_feedback_text;
	}
}
