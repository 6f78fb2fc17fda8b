/*
 * Blends the object from its current pose to the parent object's pose, then pins it to that pose
 * every frame. ChangeParent restarts the blend from wherever the object is.
 */
using UnityEngine;

public class ParentConstraintBehaviour : MonoBehaviour
{
	public GameObject parent;

	Vector3 start_position;
	Quaternion start_rotation;
	float weight;
	bool in_transition=true;
	float speed=0.03f;

	void Start()
	{
		ChangeParent(parent, true);
	}

	void Update()
	{
		if(in_transition)
			transition();
		else
			constraint();
	}

	public void ChangeParent(GameObject parent, bool force=false)
	{
		// Start passes force so that the first blend runs even when the parent is unchanged.
		if(this.parent==parent && force==false) return;
		this.parent=parent;

		in_transition=true;
		weight=0f;
		start_position=transform.position;
		start_rotation=transform.rotation;
	}

	void constraint()
	{
		transform.position=parent.transform.position;
		transform.rotation=parent.transform.rotation;
	}

	void transition()
	{
		// At 0.03 per frame, the weight passes 1 on the 34th update, so the blend's duration
		// depends on frame rate.
		weight+=speed;
		if(weight>1f) {
			weight=1f;
			in_transition=false;
		}
		// This blends toward the parent's current pose, so a moving parent is followed during the
		// blend.
		transform.position=start_position*(1f-weight)+parent.transform.position*weight;
		transform.rotation=Quaternion.Lerp(start_rotation,parent.transform.rotation,weight);
	}
}
