/*
 * Builds a yes/no dialog from the StickDialog prefab, placed at a point derived from u and v and
 * turned to face the main camera. The buttons route presses to on_yes or on_no, which hide the
 * dialog and then run on_next or on_cancel. Subclasses show it by overriding open.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class ElsatorDialog
{
	public GameObject opened;
	public System.Action on_next;
	public System.Action on_cancel;

	public Text text;
	public Vector3 position = Vector3.zero;

	public ElsatorDialog()
	{}


	/// <summary>
	/// Constructor
	/// </summary>
	/// <param name="u">U.</param>
	/// <param name="v">V.</param>
	/// <param name="parent">Parent.</param>
	public ElsatorDialog( float u, float v, GameObject parent ) {
		init (u, v, parent);
	}
	public void init( float u, float v, GameObject parent ) {
		// Passes 400 with u and v to ElravexUtils.uv_to_spherical to get the position, which
		// create then uses as local position under the parent.
		position = ElravexUtils.uv_to_spherical (400, u, v);
		create (position, parent);
	}


	/// <summary>
	/// Open back logic
	/// </summary>
	/// <param name="on_next">On next.</param>
	/// <param name="on_cancel">On cancel.</param>
	public virtual void open( CacheFileRequest request, System.Action on_next, System.Action on_cancel ){}
	
	
	/// <summary>
	/// Close dialog
	/// </summary>
	public void close()
	{
		if(opened != null){
			opened.SetActive (false);
		}
	}

	/// <summary>
	/// Create the dialog
	/// </summary>
	/// <param name="position">Position.</param>
	/// <param name="parent">Parent.</param>
	public virtual void create( Vector3 position, GameObject parent )
	{
		GameObject prefab = Resources.Load ("Prefabs/StickDialog") as GameObject;
		// The object is spawned at position and then reparented. localPosition is set after
		// reparenting so the offset is relative to the parent, or to the world when there is no
		// parent.
		opened = GameObject.Instantiate (prefab, position, Quaternion.identity);

		if(parent != null){
			opened.transform.SetParent(parent.transform);
		}
		
		opened.transform.localPosition = position;
		opened.transform.LookAt (Camera.main.transform.position);

		text = opened.transform.Find ("Text").gameObject.GetComponent<Text> ();

		//
		FocusButtonBehaviour fb_no = opened.transform.Find ("ButtonNo").gameObject.GetComponent<FocusButtonBehaviour> ();
		if (fb_no != null) {
			fb_no.on_pressed_action = (GameObject go) => {
				on_no();
			};
			Button button_no = fb_no.gameObject.GetComponentInChildren<Button> ();
			// Stores this dialog on each button object through SetInstance, so code that starts
			// from the button can reach it.
			button_no.gameObject.SetInstance<ElsatorDialog>(this);
		}

		//
		FocusButtonBehaviour fb_yes = opened.transform.Find ("ButtonYes").gameObject.GetComponent<FocusButtonBehaviour> ();
		if (fb_yes != null) {
			fb_yes.on_pressed_action = (GameObject go) => {
				on_yes();
			};
			Button button_yes = fb_yes.gameObject.GetComponentInChildren<Button> ();
			button_yes.gameObject.SetInstance<ElsatorDialog>(this);
		}

		//
		opened.SetActive (false);
	}


	/// <summary>
	/// Ons the focus button pressed.
	/// </summary>
	/// <param name="go">Go.</param>
	public void on_focus_button_pressed( GameObject go )
	{
		// The pressed object is a child of the button, so the parent's name selects the answer;
		// any other name does nothing.
		if (go.transform.parent.name == "ButtonYes") {
			on_yes ();
		}
		if (go.transform.parent.name == "ButtonNo") {
			on_no ();
		}
	}


	/// <summary>
	/// Yes iI need
	/// </summary>
	public virtual void on_yes()
	{
		Debug.Log ("yes");
		// The dialog is closed before the callback runs, so the callback can reopen or replace it.
		close ();
		
		if (on_next != null) {
			on_next();
		}
	}


	/// <summary>
	/// No, I don't
	/// </summary>
	public virtual void on_no()
	{
		Debug.Log ("no");
		close ();
		
		if (on_cancel != null) {
			on_cancel();
		}
	}


	/// <summary>
	/// Destroy dialog
	/// </summary>
	public virtual void destroy()
	{
		if (opened != null) {
			GameObject.Destroy (opened);
			// Clearing opened makes any later close or destroy call do nothing.
			opened = null;
		}
	}
}
