/*
 * Represents a folder entry. Its UI object is created lazily and resynced on each request, and
 * pressing it makes the folder the static active_folder and moves on to the first media.
 */
using UnityEngine;
using UnityEngine.UI;

public class ElsatorFolder : ElsatorBase
{
  public bool active;
  private ElsatorFolderUI ui_intance;
  public string parent = string.Empty;
  public string label = string.Empty;
  public string text = string.Empty;
  public int order = -1;
  public string file_thumbnail_path = string.Empty;
  public string file_contents_path = string.Empty;
  public string file_preview_path = string.Empty;
  public string file_name = string.Empty;
  public string file_safe_name = string.Empty;

  public static ElsatorFolder active_folder = null;

  public ElsatorFolder()
  {
  }

  public ElsatorFolderUI get_ui_instance()
  {
    if (this.ui_intance == null)
    {
      this.ui_intance = new ElsatorFolderUI();
    }
    // Syncs on every call, not only on creation, so the returned UI reflects the folder's current
    // fields.
    this.ui_intance.sync(this, false);
    return this.ui_intance;
  }

  public override CacheFileRequest download_required()
  {
    CacheFileRequest request = new CacheFileRequest();
    if (this.file != null)
    {
      // Only the base file is merged; a folder with no file returns an empty request.
      request.merge(this.file, true);
    }
    return request;
  }

  public void on_focus_button_pressed(GameObject go)
  {
    active_folder = this;
    // With skip-home enabled, the first media is only marked active and branding advances;
    // otherwise that media is started directly.
    if (Core.get_instance().skip_home_enabled())
    {
      ElsatorMedia.active_media = ElsatorMedia.get_first();
      ElsatorBranding.on_next_branding();
    }
    else
    {
      ElsatorMedia.start(ElsatorMedia.get_first());
    }
  }
}
