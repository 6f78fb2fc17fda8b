/*
 * Provides an interactive 3D hotspot that either dials a phone number or opens a web address when
 * pressed, then continues through the shared press flow of its base class. create_link builds a
 * focus button from a prefab and wires its focus and press callbacks back to this instance. It
 * then fills in the label and icon and places the button under the given parent. create does
 * nothing when a link object already exists, so repeated calls keep a single button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class ElsatorAction : ElsatorBase3d
{		
	public string type = "link";

	public float offset_x;
	public float offset_y;

	public float offset_x_view;
	public float offset_y_view;

	public float offset_y_ratio = 50;
	public float offset_x_ratio;

	public string icon_thumbnail_path = string.Empty;
	public string icon_contents_path = string.Empty;

	public bool icon_streaming = false;

	public string title = string.Empty;

	public string method = "phonecall";

	public string phone_number = string.Empty;

	public string url = string.Empty;

	public ElsatorAction()
	{            
        this.icon_default_branding_level_id = 125; // 액션 아이콘
	}

	public override string get_class_name()
	{
		return "action";
	}


	public override void create(GameObject parent = null)
	{
		// Returning early stops a second create call from building a duplicate button; destroy
		// clears link_object, so create can build the button again afterwards.
		if (this.link_object != null) 
		{
			return;
		} 
		base.create (parent);
	}


	public override GameObject create_link(Vector3 position, GameObject parent)
	{
		GameObject button = FocusButtonUtil.create_focus_button (position, (GameObject target) => {
			this.on_press ();
		}, ElsatorBranding.get_float(105, 2f), this.size, "Prefabs/FocusButtonElsatorAction", false, (target, focus) => {
			// The collider radius is half of size, so size 80 gives radius 40. The focus passed in
			// is kept so on_press can reset its fill.
			target.GetComponent<SphereCollider> ().radius = this.size / 2;
			this.local_focus = focus;
		}, (target, focus) => {
			target.GetComponent<SphereCollider> ().radius = this.size / 2;
			this.local_focus = focus;
		}, (target, focus) => {
			this.on_focus(target, focus);
		}, (target, focus) => {
			this.on_focus_off(target, focus);
		}, true, false);

        label_update (button);
		icon_update (button);

		this.apply_parent (parent, button, position);

        Button inner_button = button.GetComponentInChildren<Button>();
        inner_button.gameObject.SetInstance<ElsatorAction>(this, false);

        return button;
	}
			
	void apply_focus(GameObject button)
	{
		if (Core.get_instance ().focus_behaviour != null) 
		{
			FocusButtonDependOnOtherBehaviour focus = button.GetComponent<FocusButtonDependOnOtherBehaviour> ();
			focus.focus_behaviour = Core.get_instance ().focus_behaviour;
		}
	}
		
	protected override void on_press()
	{
		// The focus fill is cleared before the action runs.
		if (this.local_focus != null) 
		{
			this.local_focus.reset_filling ();
		}

		// A method other than phonecall or webopen opens nothing and only runs the base press
		// flow.
		if (this.method == "phonecall") 
		{
		    Application.OpenURL ("tel://" + this.phone_number);
		} 
		else if (this.method == "webopen")
		{
			Application.OpenURL (this.url);
		}

		// After the address is launched, the base flow still raises the selected event, logs
		// analytics and may open the purchase or download dialogs.
		base.on_press ();
	}

}
