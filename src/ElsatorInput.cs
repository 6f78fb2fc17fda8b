/*
 * Builds a 3D input hotspot whose press steps an integer value through 0 to input_count-1, and
 * navigates once it and its linked inputs all hold their target values. create_input makes the
 * focus button and keeps its HotspotHolder. A press records the pressed object and calls on_press.
 * on_next then advances the value, redraws the label and icon, runs the press effect and checks
 * every linked input before calling on_naviate.
 */
using UnityEngine;
using UnityEngine.UI;

public class ElsatorInput: ElsatorBase3d {
	public string type = "input";
	public bool use_label = true;
	public string icon_thumbnail_path = string.Empty;
	public string icon_contents_path = string.Empty;
	public float icon_size = 100;
	public float size = 80;
	public float offset_x;
	public float offset_y;
	public float offset_x_view;
	public float offset_y_view;
	public string input_type = "button";
	public bool icon_streaming;
	public int input_count;
	public int input_default;
	public int input_target;
	public int input_value;
	GameObject last_target;
	HotspotHolder holder;

	public ElsatorInput() {
		// input_value takes input_default as it stands at construction; assigning input_default
		// later does not reset it.
		input_value = input_default;
	}

	public override string get_class_name() {
		return "input";
	}

	public override void create(GameObject parent = null) {
		// Once a button exists, later calls return here, so no second button is built.
		if (link_object != null) {
			return;
		}

		base.create(parent);
	}

	public override GameObject create_link(Vector3 position, GameObject parent) {
		return create_input(position, size, parent);
	}

	private GameObject create_input(Vector3 position, float size, GameObject parent) {
		Debug.Log ("create_input");
		// The first delegate runs on press, and the next two run while focus fills. The overlay
		// opacity is three times the filling, so a filling of 0.2 gives 0.6.
		var button = FocusButtonUtil.create_focus_button(position, delegate(GameObject target) {
			last_target = target;
			on_press();
		}, ElsatorBranding.get_float (BrandingFocusButton.SizeIcon), size, "Prefabs/FocusButtonElsatorInput", false, delegate(GameObject target, FocusData focus) {
			var collider = target.GetComponent<SphereCollider>();
			collider.radius = size/2;
			var message = destination != null ? destination.label : string.Empty;
			Core.get_instance().overlay_text = message;
			Core.get_instance().overlay_visibility = focus.current_filling() * 3;
		}, delegate(GameObject target, FocusData focus) {
			var collider = target.GetComponent<SphereCollider>();
			collider.radius = size/2;
			Core.get_instance().overlay_visibility = focus.current_filling() * 3;
		}, delegate(GameObject target, FocusData focus) {
		}, delegate(GameObject target, FocusData focus) {
		}, true, true);
		
		// holder must be set before update_look_and_feel, which returns early without it.
		holder = button.GetComponent<HotspotHolder>();
		update_look_and_feel();
		
		apply_parent(parent, button, position);
		
		var b = button.GetComponentInChildren<Button>();
		// Ties the inner Button's object to this input, so a handler on that object can reach it.
		InstanceHolderExtension.SetInstance<ElsatorInput>(b.gameObject, this, false);
		return button;
	}

	void apply_focus(GameObject button) {
		if (Core.get_instance().focus_behaviour != null) {
			var focus_behaviour = button.GetComponent<FocusButtonDependOnOtherBehaviour>();
			focus_behaviour.focus_behaviour = Core.get_instance().focus_behaviour;
		}
	}

	protected override void on_next() {
		// on_press hid the button while the destination downloaded.
		link_object.SetActive (true);
		// The value is advanced before redrawing, so the label and icon show the new state.
		update_input_value ();
		this.update_look_and_feel ();
		apply_effect ();

		if (is_all_true ()) {
			on_naviate ();
		}
	}
	
	void apply_effect() {
		if (effect_press != null) {
			effect_press.apply ();
		}
	}

	void update_look_and_feel() {
		if (holder == null) {
			return;
		}

		// For default 0, target 2, value 1 and count 3, the label reads "0-2-1/3 False".
		var message = input_default.ToString() + "-" + input_target.ToString() + "-" + input_value.ToString() + "/" + input_count.ToString() + " " + is_true().ToString();
		holder.label.text = message;
		holder.label_shadow.text = message;

		// The icon is 80 units scaled by icon_size percent, so icon_size 150 gives 120.
		holder.icon.rectTransform.sizeDelta = new Vector2 (80, 80) * icon_size / 100;

		Debug.Log ("icons [input_value] : ");
		Debug.Log (icons[input_value]);

		// The icon image is replaced only when an entry exists for the current value; otherwise
		// the previous image stays.
		if (icons [input_value] != null) {
			icons [input_value].assign_image (holder.icon, true, null);
		}
	}

	void update_input_value() {
		// The value wraps around, so with input_count 3 it goes 0, 1, 2, 0. With a count of 0 or
		// less it stays at 0.
		input_value++;

		if (input_value >= input_count) {
			input_value = 0;
		}
	}

	public override bool is_true() {
		return input_value == input_target;
	}

	bool is_all_true() {
		// A set relative_input takes over the whole check, and relative_inputs is then ignored.
		if (relative_input != null) {
			return relative_input.is_all_true ();
		}

		foreach (var ii in relative_inputs) {
			if (!ii.is_true ()) {
				return false;
			}
		}
		
		return is_true ();
	}

	void on_naviate() {
		// The pressed object is destroyed before navigating.
		if (last_target != null) {
			MonoBehaviour.Destroy (last_target);
		}
		if (destination != null) {
			destination.navigate();
		}
	}

	public void on_focus_button_pressed(GameObject go) {
		on_press ();
	}
	
	public override CacheFileRequest download_required() {
		Debug.Log ("input: download_required() ");
		// A destination decides the download, so its content is fetched before the press
		// completes.
		if (destination != null) {
			return destination.download_required ();
		}
		return base.download_required ();
	}
}
