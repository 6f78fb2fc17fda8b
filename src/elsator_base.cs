using UnityEngine;

/// <summary>
/// Base of the viewer's screens: the head rig the scene provides, a clock for the media shown,
/// and controller presses that hit nothing.
/// </summary>
public class elsator_base : canvas_base
{
	public GameObject head_object;
	public GameObject cardboard_head;
	public MonoBehaviour ovr_manager;
	public GameObject qrcode_object;
	public GameObject spatial_audio_root_object;

	/// <summary>
	/// -1 until the clock is first started.
	/// </summary>
	private int current_time_started_at = -1;

	public override void on_update()
	{
		base.on_update();
		update_click_none();
	}

	/// <summary>
	/// A controller press whose gaze ray hits no collider goes to Core's on_click_none_callback.
	/// </summary>
	private void update_click_none()
	{
		if (!Input.GetButtonDown("Fire1") || Core.get_instance().on_click_none_callback == null || Camera.main == null) {
			return;
		}
		RaycastHit hit;
		if (!Physics.Raycast(Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0f)), out hit)) {
			Core.get_instance().on_click_none_callback();
		}
	}

	/// <summary>
	/// Turns the head back to face forward.
	/// </summary>
	public void cardboard_reset()
	{
		GameObject head = cardboard_head != null ? cardboard_head : head_object;
		if (head != null) {
			head.transform.localRotation = Quaternion.identity;
		}
	}

	/// <summary>
	/// Milliseconds since start_current_time, or 0 when the clock is not running.
	/// </summary>
	public int get_current_time()
	{
		if (current_time_started_at < 0) {
			return 0;
		}
		return TimeUtils.elapsed_in_milliseconds(current_time_started_at);
	}

	public void start_current_time()
	{
		current_time_started_at = TimeUtils.now_in_milliseconds();
	}

	/// <summary>
	/// Counts again from 0 (a looping video's timing starts over).
	/// </summary>
	public void reset_current_time()
	{
		start_current_time();
	}

	/// <summary>
	/// Stops the music shared across scenes.
	/// </summary>
	public void stop_music()
	{
		GameObject music_object = GameObject.Find("music");
		if (music_object != null) {
			music_object.GetComponent<AudioSource>().Stop();
		}
	}
}
