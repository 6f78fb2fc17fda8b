using UnityEngine;

/// <summary>
/// Root of the part of the rig the viewer turns by touch (ElravexTouchLook on it or below).
/// </summary>
public class ElravexTouchLookRoot : MonoBehaviour
{
	/// <summary>
	/// Undoes every touch turn, so the next media starts from where the head looks.
	/// </summary>
	public void reset()
	{
		foreach (ElravexTouchLook look in GetComponentsInChildren<ElravexTouchLook>(true))
		{
			look.transform.localRotation = Quaternion.identity;
		}
	}
}
