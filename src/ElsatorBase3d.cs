/*
 * Serves as the base for objects placed on the viewing sphere. create turns the offset ratios into
 * a point on a radius-500 sphere and builds the link object through the create_link override; it
 * adds a right-eye copy when the active media is stereoscopic. Pressing runs a fixed chain:
 * purchase dialog, download prompt, direct download with progress, or on_next. The link stays
 * hidden while a dialog is up and is shown again on cancel. update receives the current time and
 * drives timed show, hide, auto-press and close, and it advances any download progress. The focus
 * callbacks scale the object and swap its icon.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class ElsatorBase3d : ElsatorBase
{		
	public string marker_class = string.Empty;

	public string effect_show_start = "none";
	public string effect_show_end = "none";
	public string effect_play_start = "none";
	public string effect_play_end = "none";

	public float offset_x_ratio;
	public float offset_y_ratio;

	/// <summary>
	/// Read as a percentage of unit scale: 80 gives scale 0.8.
	/// </summary>
	public float size = 80;
	public float on_focus_size_gain = 1;

	public float on_focus_image_size = 100;

	public string label = string.Empty;
	public int label_size = 14;

	public bool purchase_required = false;

	public string purchase_price = string.Empty;
	public string purchase_currency = string.Empty;

    public int icon_default_branding_level_id = 123;
    public ElsatorFile icon_default;

    protected ElsatorDialogDownload dialog;
	protected ElsatorProgress download;

	protected ElsatorDialogPurchase dialog_purchase;

	protected GameObject link_object;
	protected GameObject link_object_right;

	/// <summary>
	/// Set by set_should_create. While it is true, update skips every timed check; create clears
	/// it.
	/// </summary>
	protected bool should_create = false;

	/// <summary>
	/// Each of these times is truncated to int and then compared with the current_time passed to
	/// update.
	/// </summary>
	public bool use_show_start;	
	public float show_start;
	private bool show_started = false;

	public bool use_show_end;
	public float show_end;

	public bool use_play_start;
	public float play_start;
	private bool play_started = false;

	public bool use_play_end;
	public float play_end;
	private bool play_ended = false;

	public float stereo_distance;	

	public int label_font;

	protected FocusData local_focus;

	private bool should_preload = false;
	protected bool preload_started = false;
	protected bool preload_completed = false;

	public ElsatorBase3d()
	{
	}

	public virtual bool dialog_purchase_required()
	{
		return purchase_required;
	}

	public void set_should_create()
	{
		this.should_create = true;
	}

	public bool is_should_create()
	{
		return this.should_create;
	}
		
	/// <summary>
	/// Clears the timed flags so that each create replays the show and play events from the start.
	/// </summary>
	private void reset_on_create()
	{
		should_create = false;
		show_started = false;
		play_started = false;
		play_ended = false;
	}

	public virtual void create(GameObject parent = null)
	{
        // The default icon comes from branding; icon_update falls back to it when no icon is set.
        this.icon_default = ElsatorBranding.get(this.icon_default_branding_level_id).file;        

		// Ratios are percents, so 50 becomes 0.5 before it is mapped onto the sphere.
		float u = this.offset_x_ratio / 100;
		float v = this.offset_y_ratio / 100;

		Vector3 position = ElravexUtils.uv_to_spherical (500, u, v);

		this.link_object = this.create_link (position, parent);

		// In stereo, the first object goes to the left-eye layer and is shifted by
		// stereo_distance/10000 in u; the right copy is shifted the other way. With
		// stereo_distance 100, the two copies sit at u plus and minus 0.01.
		if (ElsatorMedia.active_media != null && ElsatorMedia.active_media.is_stereoscopic ()) 
		{
			VRUtils.set_layer (this.link_object, VRUtils.left_eye_layer_id);

			Vector3 position_left = ElravexUtils.uv_to_spherical (500, u + (this.stereo_distance / 10000), v);
			this.link_object.transform.localPosition = position_left;

			Vector3 position_right = ElravexUtils.uv_to_spherical (500, u - (this.stereo_distance / 10000), v);

			// The right copy is built at the centre point and then moved to position_right.
			this.link_object_right = this.create_link (position, parent);
			VRUtils.set_layer (this.link_object_right, VRUtils.right_eye_layer_id);
			this.link_object_right.transform.localPosition = position_right;			
		}

		reset_on_create ();

		// Dialog and progress objects are built here in advance. on_press opens one of them only
		// when the same condition holds, so the conditions here and in on_press must agree.
		if (dialog_purchase_required ()) 
		{
			dialog_purchase = new ElsatorDialogPurchase (u, v, parent);
		}

		if (this.dialog_required ()) 
		{
			dialog = new ElsatorDialogDownload (u, v, parent);
		}			

		if (this.download_required ().required) 
		{
			download = new ElsatorProgress (u, v, parent);
		}

		// With a show start time set, the link starts hidden; update shows it once that time has
		// passed.
		if (this.use_show_start) 
		{
			this.on_hide ();
		}

	}

	public virtual GameObject create_link(Vector3 position, GameObject parent)
	{            
		return null;
	}

    public virtual void on_focus_button_pressed(GameObject go)
    {
        this.on_press();
    }

	protected virtual void on_press()
	{
		// Raises the event named after the class plus _selected, for example action_selected for
		// ElsatorAction, before any branch runs.
		EventManager.get_instance ().execute (this.get_class_name () + "_selected", new LoggingManager.LogData ( this.get_class_name() + "_selected", this));

		this.track_google_analytics ();

		// Only the first matching branch runs: purchase, then download prompt, then a direct
		// download. on_next is reached only when nothing blocks.
		if (this.dialog_purchase_required ()) 
		{
			Debug.Log ("dialog_purchase_required: true");
			// Each blocking branch clears the focus fill and hides the link; on_cancel shows the
			// link again.
			this.reset_filling ();

			this.on_hide ();

			this.dialog_purchase.open (this.on_purchase, this.on_cancel, this.purchase_price, this.purchase_currency);

		} 
		else if (this.dialog_required ()) 
		{
			Debug.Log ("dialog_required: true");
			this.reset_filling ();

			this.on_hide ();

			// on_download is passed as the accept handler, so the progress panel follows the
			// prompt.
			this.dialog.open (this.download_required (), this.on_download, this.on_cancel);

		} 
		else if (this.download_required ().required) 
		{
			Debug.Log ("download_required: true");
			this.reset_filling ();

			this.on_hide ();

			this.on_download ();
		} 
		else 
		{
			Debug.Log ("on_next: true");
			this.on_next ();
		}  
	}
		
	protected virtual void on_press_close()
	{
	}
				
    protected virtual void on_purchase()
    {
    }

	protected virtual void on_download()
	{
		// The progress panel calls on_next once every file has finished, or on_cancel when its No
		// button is pressed.
		this.download.open (this.download_required (), this.on_next, this.on_cancel);
	}
			
	protected virtual void on_next()
	{

	}

    /// <summary>
    /// Only files whose element is image are shown; for any other file the icon is left as it was.
    /// </summary>
    protected void update_icon_object(GameObject go, ElsatorFile icon_file)
    {
        HotspotHolder holder = go.GetComponent<HotspotHolder>();

        if (icon_file.element == "image") 
        {
            holder.icon.enabled = true;
            holder.icon.color = this.icon_color;
            icon_file.assign_image(holder.icon, true, delegate(RawImage raw_image)
            {                
                if (raw_image != null)
                {
                    // Passes 80 scaled by icon_size percent to adjust_ratio: icon_size 100 gives
                    // 80 and icon_size 50 gives 40.
                    float max_size = 80;

                    if (raw_image != null)
                    {
                        raw_image.adjust_ratio(max_size * this.icon_size / 100);
                    }                    
                }
            });
        } 

    }

	protected virtual void label_update (GameObject go)
	{
        HotspotHolder holder = go.GetComponent<HotspotHolder>();

        holder.label.font = FontManager.load(this.label_font);
        holder.label_shadow.font = FontManager.load(this.label_font);

        holder.label.text = this.label;
        holder.label.color = this.label_color;

        holder.label_shadow.text = this.label;

        // label_size is scaled by 1.25/0.8 = 1.5625 and truncated, so 14 becomes 21.
        int label_size = (int)(this.label_size * 1.25f / 0.8f);

        holder.label.fontSize = label_size;
        holder.label_shadow.fontSize = label_size;
	}

	protected virtual void icon_update (GameObject go)
	{
        if (this.icon != null) 
        {
            this.update_icon_object(go, this.icon);
        } 
        else 
        {
            Debug.Log ("use default icon");
            this.update_icon_object(go, this.icon_default);
        }
	}
		
	protected virtual void on_focus(GameObject target, FocusData focus)
	{
		// The focused scale is the gain times the size percent: gain 1.2 with size 80 gives 0.96.
		float focus_size = this.on_focus_size_gain * (this.size / 100);

		target.transform.localScale = new Vector3 (focus_size, focus_size, focus_size);

		if (this.on_focus_image != null) 
		{
			this.update_icon_object (target, this.on_focus_image);
		} 
	}

	protected virtual void on_focus_off(GameObject target, FocusData focus)
	{
		// Focus off returns the object to plain size/100, and it restores the normal icon only
		// when a focus image had replaced it.
		float scale = this.size / 100f;
		target.transform.localScale = new Vector3 (scale, scale, scale);

		if (this.on_focus_image != null) 
		{
			this.icon_update (target);
		} 
	}
		
	protected void on_hide()
	{
		if (this.link_object != null) 
		{
			this.link_object.SetActive (false);
		}
	}

	protected void on_cancel()
	{
		if (this.link_object != null) 
		{
			this.link_object.SetActive (true);
		}
	}

	protected void reset_filling()
	{
		if (this.local_focus != null) 
		{
			this.local_focus.reset_filling ();
		}
	}

	public virtual void update(int current_time = 0)
	{
		if (download != null)
		{
			download.update ();
		}

		// Timed events wait while a create is pending and while no link exists.
		if (!this.should_create) 
		{
			if (this.link_object != null) 
			{
            	// Show start fires once per create. The comparison is strictly greater than the
            	// truncated time, so show_start 5.7 fires at current_time 6.
            	if (this.use_show_start && !this.show_started && current_time > (int)this.show_start) 
                {
					this.show_started = true;
					this.on_show_start ();
				}

				// Show end has no once-only flag, so it hides the link on every update after its
				// time.
				if (this.use_show_end && current_time > (int)this.show_end)
				{
                	this.on_show_end();
				}

				// Auto-press happens only while the link is visible; if the link is hidden at that
				// moment, the press is tried again on later updates.
				if (this.link_object.activeSelf && this.use_play_start && !this.play_started && current_time > (int)this.play_start)
				{
					this.play_started = true;
					this.on_press ();
				}

				if (this.use_play_end && !this.play_ended && current_time > (int)this.play_end)
				{
					this.play_ended = true;
					this.on_press_close ();
				}
			}
		}
	}

	public virtual void destroy()
	{		
		// Clearing link_object lets create build the link again.
		if (this.link_object != null) 
		{
			GameObject.Destroy (this.link_object);
			this.link_object = null;
		}

		if (this.link_object_right != null)
		{
			GameObject.Destroy (this.link_object_right);
		}

		if (this.dialog != null) 
		{
			this.dialog.destroy ();
		}

		if (this.dialog_purchase != null) 
		{
			this.dialog_purchase.destroy ();
		}

		if (this.download != null) 
		{
			this.download.destroy ();
		}
	}

	protected virtual void on_show_start()
	{
        on_cancel();
	}

	protected virtual void on_show_end()
	{
        on_hide();   
	}

	/// <summary>
	/// Without a parent hotspot, the object goes under parent at position. With a parent hotspot,
	/// the object is first placed relative to parent and then moved under the opened hotspot
	/// object; SetParent keeps world position by default, so the object stays where it was put. If
	/// the hotspot has no opened object, the object is left where create_link made it.
	/// </summary>
	protected void apply_parent(GameObject parent, GameObject go, Vector3 position)
	{
		if (this.parent_hotspot == null) 
		{
			if (parent != null) 
			{
				go.transform.SetParent (parent.transform);
			}

			go.transform.localPosition = position;
		} 
		else 
		{
			if (this.parent_hotspot.opened != null)
			{
				if (parent != null) 
				{
					go.transform.SetParent (parent.transform);
				}

				go.transform.localPosition = position;

				go.transform.SetParent (this.parent_hotspot.opened.transform);
			}
		}
	}

	public void set_should_preload()
	{
		this.should_preload = true;
	}

	/// <summary>
	/// Returns false once a preload has both started and completed; otherwise it returns the
	/// requested flag.
	/// </summary>
	public bool is_should_preload()
	{
		if (this.preload_started && this.preload_completed) 
		{
			return false;
		}

		return this.should_preload;
	}

	public virtual void do_preload()
	{
	}

	private void reset_on_preload()
	{
		should_preload = false;
	}
}
