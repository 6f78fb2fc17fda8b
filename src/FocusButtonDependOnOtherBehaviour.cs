using UnityEngine;

/// <summary>
/// Makes a focus button depend on another focus source: while focus_behaviour is set, the gaze
/// fills the button only when that source has focus too.
/// </summary>
public class FocusButtonDependOnOtherBehaviour : MonoBehaviour
{
	public FocusBehaviour focus_behaviour;

	public bool allows_focus()
	{
		return focus_behaviour == null || focus_behaviour.focus;
	}
}
