/*
 * Builds a 3D link hotspot that, once pressed, navigates to its destination or returns home.
 * create copies the destination's label unless label_override is set. create_link builds the focus
 * button and binds this link to its inner Button. on_next runs after the base press handling and
 * picks the target. do_preload preloads the destination once and marks completion from its
 * callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class ElsatorLink: ElsatorBase3d {
	public string type = "link";
	public bool label_override = false;
	public string icon_thumbnail_path = string.Empty;
	public string icon_contents_path = string.Empty;
	public float offset_x;
	public float offset_y;
	public float offset_x_view;
	public float offset_y_view;
	public int label_size = 20;
	public bool icon_streaming;
	GameObject last_target;

	public ElsatorLink() {
        icon_default_branding_level_id = (int)BrandingIcon.BrandingLink;
	}

	public override string get_class_name() {
		return "link";
	}

	public override void create(GameObject parent = null) {
		// label_override keeps a preset label, which add_home relies on.
		if (!label_override) {
			if (destination != null && destination.label != null) {
				label = destination.label;
			}
		}

        if (link_object != null) {
			return;
		}

		base.create (parent);
	}

    public override GameObject create_link(Vector3 position, GameObject parent) {
		// This local hides the inherited link_object field; create_link returns it rather than
		// storing it here.
		var link_object = FocusButtonUtil.create_focus_button (position, delegate(GameObject target) {
			last_target = target;
			on_press();
		}, ElsatorBranding.get_float (BrandingFocusButton.SizeIcon), size, "Prefabs/FocusButtonElsatorLink", false, delegate(GameObject target, FocusData focus) {
			var collider = target.GetComponent<SphereCollider>();
			collider.radius = size/2;
			// The overlay shows this link's own label, which create may already have copied from
			// the destination.
			var message = label;
			Core.get_instance().overlay_text = message;
			Core.get_instance().overlay_visibility = focus.current_filling() * 3;
		}, delegate(GameObject target, FocusData focus) {
			var collider = target.GetComponent<SphereCollider>();
			collider.radius = size/2;
			Core.get_instance().overlay_visibility = focus.current_filling() * 3;
		}, delegate(GameObject target, FocusData focus) {
			on_focus(target, focus);
		}, delegate(GameObject target, FocusData focus) {
			on_focus_off(target, focus);
		}, false, false);
		
        label_update(link_object);
        icon_update(link_object);
		
		apply_parent(parent, link_object, position);
		
		var b = link_object.GetComponentInChildren<Button>();
		InstanceHolderExtension.SetInstance<ElsatorLink>(b.gameObject, this, false);
		return link_object;
	}

	void apply_focus(GameObject button) {
		if (Core.get_instance().focus_behaviour != null) {
			var focus_behaviour = button.GetComponent<FocusButtonDependOnOtherBehaviour>();
			focus_behaviour.focus_behaviour = Core.get_instance().focus_behaviour;
		}
	}

	protected override void on_next() {
		Debug.Log ("ElsatorLink:on_next()");
		base.on_next ();

		if (last_target != null) {
			MonoBehaviour.Destroy (last_target);
		}
		if (destination != null) {
			destination.navigate();
		} else if (Core.get_instance ().is_editor_mode ()) {
			bool first_media = false;
			if (ElsatorMedia.active_media != null && ElsatorMedia.get_first () ._id == ElsatorMedia.active_media._id) {
				Debug.Log ("1st media home");
				first_media = true;
			}

			Core.get_instance ().to_home (first_media);
		} else {
			Core.get_instance ().to_home (false);
		}
	}
	
	public override CacheFileRequest download_required() {
		if (destination != null) {
			return destination.download_required ();
		}
		return base.download_required ();
	}

	public override void do_preload() {
		// The start flag makes repeat calls no-ops. Completion is set only when the destination's
		// callback fires, or at once if there is no destination.
		if (preload_started) {
			return;
		}
		preload_started = true;

		if (destination == null) {
			preload_completed = true;
			return;
		}
		
		destination.do_preload (delegate {
			preload_completed = true;
		});
	}

	/// <summary>
	/// Builds a home link without creating it. label_override stops create from replacing the lobby
	/// text with a destination label.
	/// </summary>
	public static ElsatorLink add_home(ElsatorMedia media) {
		var home = new ElsatorLink();
        home.media = media;
        home.icon_default_branding_level_id = (int)BrandingIcon.BrandingHome;
        home.offset_x_ratio = 50;
		home.offset_y_ratio = 99.975586f;
		home.label_override = true;
        home.label = ElsatorBranding.get_text(BrandingText.Lobby, true);
        return home;
	}
}
