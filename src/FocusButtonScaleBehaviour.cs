/*
 * Keeps the object facing the camera and scales it to 5 divided by the focus filling; OnPressed
 * destroys it.
 */
using UnityEngine;

public class FocusButtonScaleBehaviour : MonoBehaviour {

	public void OnFocus(FocusData focus)
	{
		this.gameObject.transform.LookAt( Camera.main.transform.position );

		float scale = 0;
		// At zero filling the scale stays 0 instead of dividing by zero; a filling of 0.5 gives
		// 10.
		if (focus.current_filling() > 0)
		{
			scale = 5/focus.current_filling();
		}
		this.gameObject.transform.localScale = new Vector3(scale, scale, scale);
	}

	// Use this for initialization
	void Start () {
		this.gameObject.transform.LookAt( Camera.main.transform.position );
	}

	public void OnPressed()
	{
		Destroy(this.gameObject);
	}
}
