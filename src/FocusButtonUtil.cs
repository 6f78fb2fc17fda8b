using System;
using UnityEngine;

public class FocusButtonUtil
{
	/// <summary>
	/// Builds a gaze button from a prefab view at a position (before any parenting), scaled by
	/// size / 100, its focus ring scaled by icon_size and kept facing the camera when
	/// update_look_at is set. The four callbacks are FocusButtonBehaviour's on_focus_filling,
	/// on_focus_draining, on_focus and on_focus_off. refocus re-arms the button once the gaze has
	/// left; continuous presses it again after every fill while looked at.
	/// </summary>
	public static GameObject create_focus_button(Vector3 position, Action<GameObject> on_pressed, float icon_size, float size, string prefab, bool update_look_at,
		Action<GameObject, FocusData> on_focus_filling, Action<GameObject, FocusData> on_focus_draining,
		Action<GameObject, FocusData> on_focus, Action<GameObject, FocusData> on_focus_off, bool refocus, bool continuous)
	{
		GameObject button = GameObject.Instantiate(Resources.Load(prefab) as GameObject);
		button.transform.position = position;
		button.transform.localScale = new Vector3(size / 100.0f, size / 100.0f, size / 100.0f);

		FocusButtonBehaviour behaviour = button.GetComponent<FocusButtonBehaviour>();
		behaviour.on_pressed_action = on_pressed;
		behaviour.on_focus_filling = on_focus_filling;
		behaviour.on_focus_draining = on_focus_draining;
		behaviour.on_focus = on_focus;
		behaviour.on_focus_off = on_focus_off;
		behaviour.focus.refocus = refocus;
		behaviour.focus.continuous = continuous;

		foreach (FocusButtonCircleBehaviour circle in button.GetComponentsInChildren<FocusButtonCircleBehaviour>(true))
		{
			circle.update_look_at = update_look_at;
			circle.transform.localScale = new Vector3(icon_size, icon_size, icon_size);
		}
		return button;
	}
}
