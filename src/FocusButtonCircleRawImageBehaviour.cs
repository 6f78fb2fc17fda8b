/*
 * Sets a UI RawImage's local z rotation from a FocusData's filling and re-enables the image while
 * focus is active. It deactivates when display_circle_center is set, and Update hides the image
 * unless display_circle_by_default is set.
 */
using UnityEngine;
using UnityEngine.UI;


public class FocusButtonCircleRawImageBehaviour : MonoBehaviour {
	
	public bool update_look_at = false;
	
	private RawImage image;
	
	private float ratio = -360f;
	
	// Use this for initialization
	void Start () {
		if (Core.get_instance().display_circle_center)
		{
			this.gameObject.SetActive(false);
		}

		image = this.gameObject.GetComponent<RawImage>();
	}
	
	// Update is called once per frame
	void Update () {
		if (!Core.get_instance().display_circle_by_default)
		{
			if (image)
			{
				image.enabled = false;
			}
		}
	}
	
	public void OnFocus(FocusData focus)
	{ 
		// The rotation is assigned, not added, so a filling of 0.5 always gives -180 degrees.
		this.gameObject.transform.localRotation = Quaternion.Euler(0f, 0f, ratio * focus.current_filling() );
		
		if (focus.is_active())
		{
			if (image)
			{
				image.enabled = true;
			}
		}
	}
}
