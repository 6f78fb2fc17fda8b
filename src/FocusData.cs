using System;
using UnityEngine;

/// <summary>
/// Gaze filling of one focus button, advanced once per frame through the FocusState machine.
/// </summary>
public class FocusData
{
	/// <summary>
	/// Filling per second: a gaze press takes 1.2 s whatever the frame rate.
	/// </summary>
	public static float speed = 1.0f / 1.2f;

	public FocusState state = new FocusStateIdle();
	public bool continuous = false;
	public bool refocus = true;

	public Action on_focus_action;
	public Action on_defocus_action;
	public Action on_filled_action;

	private float filling = 0.0f;
	private bool active = false;

	public void update(bool active)
	{
		this.active = active;
		state = state.execute(this);
	}

	public float current_filling()
	{
		return filling;
	}

	public bool is_active()
	{
		return active;
	}

	public void increase()
	{
		filling = Mathf.Min(1.0f, filling + speed * Time.deltaTime);
	}

	public void decrease()
	{
		filling = Mathf.Max(0.0f, filling - speed * Time.deltaTime);
	}

	public bool is_filled()
	{
		return filling >= 1.0f;
	}

	public bool is_unfilled()
	{
		return filling <= 0.0f;
	}

	public void reset_filling()
	{
		filling = 0.0f;
	}

	public void do_on_focus_action()
	{
		if (on_focus_action != null)
		{
			on_focus_action();
		}
	}

	public void do_on_defocus_action()
	{
		if (on_defocus_action != null)
		{
			on_defocus_action();
		}
	}

	/// <summary>
	/// A continuous button starts its next fill from empty, so it fires once per fill time.
	/// </summary>
	public void do_on_filled_action()
	{
		if (continuous)
		{
			filling = 0.0f;
		}
		if (on_filled_action != null)
		{
			on_filled_action();
		}
	}
}
