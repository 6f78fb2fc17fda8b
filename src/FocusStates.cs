/*
 * Focus state machine: each execute call reads a FocusData and returns the state to use next,
 * possibly itself. Idle moves to Increase on active focus; Increase fills until full, fires the
 * filled action and becomes Pressed, or becomes Decrease when focus is lost; Decrease drains to
 * empty and returns to Idle. The Increase and Decrease constructors fire the focus and defocus
 * actions, once per entry into that state.
 */
using UnityEngine;

public class FocusState
{
	protected FocusState next;

	public FocusState()
	{}

	public virtual void init()
	{}

	public virtual FocusState execute(FocusData focus)
	{
		if (next != null)
		{
			return next;
		}
		return this;
	}

	public virtual void notify(string message)
	{}
}

public class FocusStateDecrease : FocusState
{
	public FocusStateDecrease(FocusData focus)
	{
		focus.do_on_defocus_action();
	}

	public override FocusState execute(FocusData focus)
	{
		if (focus.is_active())
		{
			return new FocusStateIncrease(focus);
		}

		focus.decrease();
		if (focus.is_unfilled())
		{
			return new FocusStateIdle();
		}
		return base.execute(focus);
	}
}

public class FocusStateIdle : FocusState
{
	public FocusStateIdle()
	{}

	public override FocusState execute(FocusData focus)
	{
		if (focus.is_active())
		{
			return new FocusStateIncrease(focus);
		}
		return base.execute(focus);
	}
}

public class FocusStateIncrease : FocusState
{
	public FocusStateIncrease(FocusData focus)
	{
		focus.do_on_focus_action();
	}

	public override FocusState execute(FocusData focus)
	{
		if (!focus.is_active())
		{
			return new FocusStateDecrease(focus);
		}

		focus.increase();
		if (focus.is_filled())
		{
			focus.do_on_filled_action();
			return new FocusStatePressed();
		}
		return base.execute(focus);
	}
}

public class FocusStatePressed : FocusState
{
	public FocusStatePressed()
	{}

	public override FocusState execute(FocusData focus)
	{
		// With continuous set, a new Increase is built each call, firing the on-focus action again
		// and refilling; with refocus, losing focus drains back through Decrease; otherwise
		// Pressed persists.
		if (focus.continuous)
		{
			return new FocusStateIncrease(focus);
		}
		if (focus.refocus && !focus.is_active())
		{
			return new FocusStateDecrease(focus);
		}
		return base.execute(focus);
	}
}
