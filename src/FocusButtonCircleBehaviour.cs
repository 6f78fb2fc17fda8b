/*
 * Turns a camera-facing ring about its z axis in proportion to a FocusData's filling, and shows
 * its first child's renderer while focus is active. Start deactivates the ring when Core's
 * display_circle_center is set. Update hides the child unless display_circle_by_default is set, so
 * the child shows only from OnFocus until the next Update.
 */
using UnityEngine;

public class FocusButtonCircleBehaviour : MonoBehaviour {

	public bool update_look_at = false;

	private GameObject child;
	
	private float ratio = 360f;
	
	// Use this for initialization
	void Start () {
		if (Core.get_instance().display_circle_center)
		{
			this.gameObject.SetActive(false);
		}
		this.gameObject.transform.LookAt( Camera.main.transform.position );
		child = this.transform.GetChild(0).gameObject;
	}
	
	// Update is called once per frame
	void Update () {
		if (update_look_at == true)
		{
			this.gameObject.transform.LookAt(Camera.main.transform.position);
		}

		if (child != null && !Core.get_instance().display_circle_by_default)
		{
			child.GetComponent<Renderer>().enabled = false;
		}
	}
	
	public void OnFocus(FocusData focus)
	{
		this.gameObject.transform.LookAt( Camera.main.transform.position );
		// LookAt resets the orientation first, so the turn does not build up across calls; a
		// filling of 0.25 gives a 90-degree turn.
		this.gameObject.transform.Rotate(0f, 0f, ratio * focus.current_filling() );
		
		if (child != null && focus.is_active())
		{
			child.GetComponent<Renderer>().enabled = true;
		}
	}
}
