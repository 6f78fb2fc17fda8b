/*
 * Runs a 3D hotspot. When pressed it either routes its image, video, audio and text to the shared
 * hotspot views held by Core or, for a stick hotspot, shows its own panel instantiated on the
 * sphere. create builds that panel and prunes child views that don't match the image element and
 * layout. activate_opened and disable_opened then swap the panel and the link button. Panel
 * references live in per-instance lists that reset clears, and destroy removes the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ElsatorHotspot : ElsatorBase3d
{
  public string type = "hotspot";
  public string text = string.Empty;
  public int text_size = 12;
  public bool use_label;
  public bool use_text;
  public int text_font;
  public string icon_thumbnail_path = string.Empty;
  public string icon_contents_path = string.Empty;
  public string image_thumbnail_path = string.Empty;
  public string image_contents_path = string.Empty;
  public string audio_thumbnail_path = string.Empty;
  public string audio_contents_path = string.Empty;

  public float offset_x;
  public float offset_y;
  public string layout = "default";
  public float image_size = 100f;
  public float offset_x_view;
  public float offset_y_view;

  private Vector3 position = Vector3.zero;
  private Vector3 position_opened = Vector3.zero;
  /// <summary>
  /// Selects panel mode: content shows in this hotspot's own opened panel instead of the shared
  /// views.
  /// </summary>
  public bool stick;

  /// <summary>
  /// Null unless create ran for a stick hotspot.
  /// </summary>
  public GameObject opened;

  public List<HotspotRawimageBehaviour> opened_rawimages = new List<HotspotRawimageBehaviour>();
  public List<HotspotVideoBehaviour> opened_videos = new List<HotspotVideoBehaviour> ();

  public HotspotAudioBehaviour opened_audio;
  public List<HotspotTextBehaviour> opened_texts = new List<HotspotTextBehaviour>();

  /// <summary>
  /// Records the pressed button so on_next can restore its collider to full size after the focus
  /// callbacks halved it.
  /// </summary>
  private GameObject last_target;

  public bool hide_close_button;

  public ElsatorHotspot()
  {
    icon_default_branding_level_id = 124;
  }

  override public string get_class_name()
  {
    return "hotspot";
  }

  public void reset() {
  
    opened_rawimages.Clear ();
    opened_videos.Clear ();

    opened_texts.Clear ();
    opened_audio = null;
  }

  /// <summary>
  /// Opened-panel references are kept when the link already exists and the method returns early.
  /// </summary>
  public override void create(GameObject parent = null)
  {
    if (this.link_object != null)
    {
      return;
    }
    reset ();

    base.create(parent);

    // Offsets are percentages: offset_x_ratio 25 becomes 0.25, and the uv pair is mapped onto a
    // sphere of radius 400.
    float x = this.offset_x_ratio / 100f;
    float y = this.offset_y_ratio / 100f;
    if (this.stick)
    {
      position_opened = ElravexUtils.uv_to_spherical(400f, x, y);
      create_opened(position_opened, parent);
    }

  }

  protected override void on_press_close() {
    // An open stick panel is hidden before the base close runs.
    if (is_stick_opened()) {
      disable_opened ();
    }
    base.on_press_close ();
  }

  private bool is_stick_opened() {
    
    if (this.stick && this.opened != null && this.opened.activeSelf)
    {
      return true;
    }
    return false;
  }

  public override void on_focus_button_pressed(GameObject go)
  {
    // When the stick panel is open, pressing the link acts as a close toggle.
    if (is_stick_opened())
    {
      on_press_close();
    }
    else
    {
      base.on_focus_button_pressed(go);
    }
  }

  public void on_hotspot_front_close(GameObject go)
  {
    if (this.stick)
    {
      on_press_close();
    }
    else
    {
      // Non-stick hotspots close by zeroing the global visibility that the shared views read.
      Core.get_instance().hotspot_visiblity = 0f;
    }

  }
  protected override void on_download()
  {
    
    Debug.Log("on_download");
    base.on_download();

  }

  public override CacheFileRequest download_required()
  {
    CacheFileRequest request = new CacheFileRequest();
    if (this.image != null)
    {
      request.merge(this.image, true);
    }
    if (this.audio != null)
    {
      request.merge(this.audio, true);
    }
    Debug.Log("hotspot: download_required ()" + request.debug_print());
    return request;
  }

  protected override void on_next()
  {
    // Non-stick hotspots keep the link visible; stick ones leave it to activate_opened to hide.
    if (!stick) {
      link_object.SetActive (true);
    }

    Debug.Log("on_hostpot");
    if (this.stick)
    {
      if (this.opened != null && !this.opened.activeSelf)
      {

        if (this.local_focus != null) {
          this.local_focus.reset_filling();
        }

        activate_opened();
      }
    }
    else
    {
      
      if (last_target != null)
      {
        // The focus callbacks set the radius to size / 2, so this restores the full size after a
        // press.
        last_target.GetComponent<SphereCollider>().radius = this.size;
      }
      Core.get_instance().hotspot_visiblity = 1f;

      if (this.audio != null)
      {
        Core.get_instance().active_hotspot_audio.hotspot = this;
      }

      if (this.image != null)
      {
        if (this.image.element == "image")
        {
          // Every shared view is visited: one with a matching layout takes this hotspot, and any
          // other is cleared. All of their buttons are bound to this hotspot either way.
          foreach (HotspotRawimageBehaviour target in Core.get_instance().active_hotspot_rawimages)
          {
            if (target.layout == this.layout) {
              target.hotspot = this;
              this.assign_button_instance (target.gameObject);
            } else {
              target.hotspot = null;
              this.assign_button_instance (target.gameObject);

            }

          }
        }
        else if (this.image.element == "video")
        {
          foreach (HotspotVideoBehaviour target2 in Core.get_instance().active_hotspot_videos)
          {
			if (target2.layout == this.layout) {
				target2.hotspot = this;
				this.assign_button_instance (target2.gameObject);
			} else {
				target2.hotspot = null;
				this.assign_button_instance (target2.gameObject);
			}

          }
        }

      }

      // Text views are not filtered by layout; all of them show this hotspot.
      foreach (HotspotTextBehaviour v in Core.get_instance().active_hotspot_texts)
      {
        v.hotspot = this;
      }
    }

  }

  private void assign_button_instance(GameObject go) {
    Button button = go.GetComponentInChildren<Button>();

    if (button != null) {
      button.gameObject.SetInstance<ElsatorHotspot>(this, false);
    }
  }

  public override GameObject create_link(Vector3 position, GameObject parent)
  {

    // The fill time comes from branding float 105, defaulting to 2. The second and third delegates
    // both halve the collider radius and store the focus. The third also caps hotspot_visiblity at
    // the current fill, so visibility 1 with fill 0.3 becomes 0.3.
    GameObject link = FocusButtonUtil.create_focus_button(position, delegate(GameObject target)
    {
      last_target = target;
      this.on_press();
    }, ElsatorBranding.get_float(105, 2f), this.size, "Prefabs/FocusButtonElsatorHotspot", false, delegate(GameObject target, FocusData focus)
    {
      target.GetComponent<SphereCollider>().radius = this.size / 2f;
      this.local_focus = focus;
    }, delegate(GameObject target, FocusData focus)
    {
      target.GetComponent<SphereCollider>().radius = this.size / 2f;
      if (Core.get_instance().hotspot_visiblity > focus.current_filling())
      {
        Core.get_instance().hotspot_visiblity = focus.current_filling();
      }
      this.local_focus = focus;
    }, delegate(GameObject target, FocusData focus)
    {
      this.on_focus(target, focus);
    }, delegate(GameObject target, FocusData focus)
    {
      this.on_focus_off(target, focus);
    }, true, false);

    this.label_update(link);
    this.icon_update(link);

    this.apply_parent(parent, link, position);

    Button button = link.GetComponentInChildren<Button>();
    button.gameObject.SetInstance<ElsatorHotspot>(this, false);

    return link;
  }


  private void create_opened(Vector3 position, GameObject parent)
  {
    GameObject target = Resources.Load("Prefabs/StickHotspot") as GameObject;

    opened = GameObject.Instantiate (target, position, Quaternion.identity);
    opened.transform.SetParent(parent.transform);
    opened.transform.localPosition = (position);
    opened.transform.LookAt(Camera.main.transform.position);

    // The lists are taken before any pruning, so they include the views that get destroyed below.
    List<HotspotRawimageBehaviour> rawimages = new List<HotspotRawimageBehaviour> (opened.GetComponentsInChildren<HotspotRawimageBehaviour>());
    List<HotspotVideoBehaviour> videos = new List<HotspotVideoBehaviour> (opened.GetComponentsInChildren<HotspotVideoBehaviour>());

    opened_audio = opened.GetComponent<HotspotAudioBehaviour>();
    opened_texts = new List<HotspotTextBehaviour>(opened.GetComponentsInChildren<HotspotTextBehaviour>());
    FocusButtonBehaviour[] buttons = opened.GetComponentsInChildren<FocusButtonBehaviour>();
    for (int j = 0; j < buttons.Length; j++)
    {
      FocusButtonBehaviour button = buttons[j];
      // Every focus button inside the panel closes it.
      button.on_pressed_action = delegate(GameObject go)
      {
        disable_opened();
      };
    }

    // An "image" element keeps the raw images matching layout and destroys every video view.
    // "video" does the reverse, and no image destroys both kinds. Any other element value leaves
    // every view in place and adds none to the opened lists.
    if (this.image != null)
    {
      if (this.image.element == "image")
      {
        foreach (HotspotRawimageBehaviour item in rawimages)
        {
          if (item.layout != layout) {
            GameObject.Destroy(item.gameObject);
          } else {
            opened_rawimages.Add (item);
          }

        }
        foreach(HotspotVideoBehaviour item2 in videos)
        {
          GameObject.Destroy(item2.gameObject);
        }
      }
      else if (this.image.element == "video")
      {
        foreach (HotspotRawimageBehaviour item3 in rawimages)
        {
          GameObject.Destroy(item3.gameObject);
        }
        foreach(HotspotVideoBehaviour item4 in videos)
        {
          if (item4.layout != layout) {
            GameObject.Destroy(item4.gameObject);
          } else {
            opened_videos.Add (item4);
          }

        }
      }
    }
    else
    {
      
      foreach (HotspotVideoBehaviour item55 in videos)
      {
        GameObject.Destroy (item55.gameObject);
      }
      foreach (HotspotRawimageBehaviour item44 in rawimages)
      {
        GameObject.Destroy (item44.gameObject);
      }
    }

    Button[] buttons2 = opened.GetComponentsInChildren<Button>();
    for (int k = 0; k < buttons2.Length; k++)
    {
      Button button2 = buttons2[k];
      button2.gameObject.SetInstance<ElsatorHotspot>(this, false);
    }

    Debug.Log ("====== hide_close_button:" + hide_close_button);
    // The "default" layout keeps CloseDefault and any other layout keeps CloseFullscreen;
    // hide_close_button destroys the kept one too.
    if (layout == "default") {
      //Fullscreen object
      GameObject.Destroy (opened.transform.Find ("CloseFullscreen").gameObject);
      if (hide_close_button) {
        GameObject.Destroy(opened.transform.Find("CloseDefault").gameObject);
      }

    } else {
      //Default object
      GameObject.Destroy (opened.transform.Find ("CloseDefault").gameObject);
      if (hide_close_button) {
        GameObject.Destroy (opened.transform.Find ("CloseFullscreen").gameObject);
      }
    }

    // The panel stays hidden until activate_opened.
    opened.SetActive(false);
  }

  private void activate_opened()
  {
    // Every shared view is cleared first, so this hotspot's content appears only in its own panel.
    Core.get_instance().active_hotspot_audio.hotspot = null;
    foreach (HotspotRawimageBehaviour item in  Core.get_instance().active_hotspot_rawimages)
    {
      item.hotspot = null;
    }

    foreach (HotspotVideoBehaviour item2 in  Core.get_instance().active_hotspot_videos)
    {
      item2.hotspot = null;
    }

    foreach (HotspotTextBehaviour item3 in  Core.get_instance().active_hotspot_texts)
    {
      item3.hotspot = null;
    }

    Debug.Log("activate_opened");

    if (this.image != null)
    {
      if (this.image.element == "image")
      {
        foreach (HotspotRawimageBehaviour item2 in opened_rawimages)
        {
          item2.hotspot = this;
        }
      }
      else if (this.image.element == "video")
      {
        foreach (HotspotVideoBehaviour item22 in opened_videos)
        {
          item22.hotspot = this;
        }
      }

      
    }
    opened_audio.hotspot = this;
    foreach (HotspotTextBehaviour item3 in opened_texts)
    {
      item3.hotspot = this;
    }

    opened.SetActive(true);
    link_object.SetActive(false);
  }

  private void disable_opened()
  {
    Debug.Log("disable_opened ");
    if (this.image != null)
    {
      if (this.image.element == "image")
      {
        
      }
      else if (this.image.element == "video")
      {
        
        // Only video views are detached and cleared. Image views keep their hotspot reference
        // while the panel is hidden.
        foreach (HotspotVideoBehaviour item2 in opened_videos)
        {
          item2.hotspot = null;
          item2.clear();
          
        }

      }

    }

    if (this.audio != null)
    {
      // The panel audio is cleared only when the hotspot has audio.
      opened_audio.clear();
    }

    opened.SetActive(false);
    link_object.SetActive(true);
  }

  public void on_video_loop()
  {
    // Stick panels close when their video loops; non-stick hotspots ignore the loop.
    if (this.stick)
    {
      this.on_press_close();
    }
  }

  private void apply_focus(GameObject button)
  {
    if (Core.get_instance().focus_behaviour != null)
    {
      FocusButtonDependOnOtherBehaviour focus_button_b = button.GetComponent<FocusButtonDependOnOtherBehaviour>();
      focus_button_b.focus_behaviour = Core.get_instance().focus_behaviour;
    }
  }

  public override void destroy()
  {
    if (this.opened != null)
    {
      // Nulling the field keeps is_stick_opened false after the panel is gone.
      GameObject.Destroy(this.opened);
      this.opened = null;
    }
    base.destroy();
  }
}
