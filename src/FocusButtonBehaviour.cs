using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A gaze button: while the view centre rests on this object's collider its FocusData fills, and a
/// full fill presses it. A controller click presses it at once.
/// </summary>
public class FocusButtonBehaviour : MonoBehaviour, IPointerClickHandler
{
	public Action<GameObject> on_pressed_action;

	/// <summary>
	/// Each frame the button is looked at.
	/// </summary>
	public Action<GameObject, FocusData> on_focus_filling;
	/// <summary>
	/// Each frame the filling drains after the gaze left, down to the frame it reaches zero.
	/// </summary>
	public Action<GameObject, FocusData> on_focus_draining;
	/// <summary>
	/// Once when filling starts and once when the gaze leaves (the FocusState transitions).
	/// </summary>
	public Action<GameObject, FocusData> on_focus;
	public Action<GameObject, FocusData> on_focus_off;

	public FocusData focus;

	private FocusButtonDependOnOtherBehaviour depend;
	private bool was_active = false;

	/// <summary>
	/// The FocusData is made here so every instance of a prefab fills on its own.
	/// </summary>
	void Awake()
	{
		focus = new FocusData();
		focus.on_focus_action = () => call(on_focus);
		focus.on_defocus_action = () => call(on_focus_off);
		focus.on_filled_action = pressed;
		depend = GetComponent<FocusButtonDependOnOtherBehaviour>();
	}

	/// <summary>
	/// A button shown again starts idle, so one pressed before it was hidden can be pressed again.
	/// </summary>
	void OnEnable()
	{
		if (focus != null)
		{
			focus.state = new FocusStateIdle();
		}
	}

	/// <summary>
	/// Runs after the ring behaviours' Update has hidden the ring, so OnFocus can show it again.
	/// </summary>
	void LateUpdate()
	{
		bool active = is_gazed();
		FocusState before = focus.state;
		focus.update(active);

		if (active)
		{
			call(on_focus_filling);
		}
		else if (before is FocusStateDecrease || focus.state is FocusStateDecrease)
		{
			call(on_focus_draining);
		}

		if (active || was_active)
		{
			FocusDataManager.get_instance().show_filling(active ? focus.current_filling() : 0.0f);
		}
		was_active = active;

		foreach (FocusButtonCircleBehaviour circle in GetComponentsInChildren<FocusButtonCircleBehaviour>())
		{
			circle.OnFocus(focus);
		}
		foreach (FocusButtonCircleRawImageBehaviour circle in GetComponentsInChildren<FocusButtonCircleRawImageBehaviour>())
		{
			circle.OnFocus(focus);
		}
		foreach (FocusButtonScaleBehaviour scale in GetComponentsInChildren<FocusButtonScaleBehaviour>())
		{
			scale.OnFocus(focus);
		}
	}

	/// <summary>
	/// Like FocusBehaviour: this object's own collider must be the nearest hit of the centre ray.
	/// </summary>
	private bool is_gazed()
	{
		if (depend != null && !depend.allows_focus())
		{
			return false;
		}
		Ray ray = Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0.0f));
		RaycastHit hit;
		return Physics.Raycast(ray, out hit) && hit.collider.gameObject == gameObject;
	}

	private void call(Action<GameObject, FocusData> action)
	{
		if (action != null)
		{
			action(gameObject, focus);
		}
	}

	private void pressed()
	{
		foreach (FocusButtonScaleBehaviour scale in GetComponentsInChildren<FocusButtonScaleBehaviour>())
		{
			scale.OnPressed();
		}
		if (on_pressed_action != null)
		{
			on_pressed_action(gameObject);
		}
	}

	public void OnPointerClick(PointerEventData event_data)
	{
		if (on_pressed_action != null)
		{
			on_pressed_action(gameObject);
		}
	}
}
