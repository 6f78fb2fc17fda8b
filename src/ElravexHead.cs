using UnityEngine;

/// <summary>
/// The tracked head: target is the transform that turns with the viewer's head (this object's own
/// unless set), the one Log samples.
/// </summary>
public class ElravexHead : MonoBehaviour
{
	public Transform target;

	void Awake()
	{
		if (target == null)
		{
			target = transform;
		}
	}
}
