/*
 * Data holder for a hotspot element: position offsets in three forms, label and text settings, and
 * icon, image and audio paths. It adds no logic, so fill comes from ElsatorBaseReader.
 */
using UnityEngine;
using Parse;

public class ElsatorHotspotReader : ElsatorBaseReader
{
    public string type = "hotspot";
    public float offset_x;
    public float offset_y;
    public float offset_x_view;
    public float offset_y_view;
    public float offset_x_ratio;
    /// <summary>
    /// offset_y_ratio defaults to 0 here, while the link, input and action readers default it to
    /// 50.
    /// </summary>
    public float offset_y_ratio;
    public bool stick = false;
    public string thumbnail_path = string.Empty;
    public string contents_path = string.Empty;
    public string label = string.Empty;
    public bool use_label = false;
    public int label_font;
    public int label_size = 14;
    public string text = string.Empty;
    public bool use_text = false;
    public int text_font;
    public int text_size = 12;
    public string icon_thumbnail_path = string.Empty;
    public string icon_contents_path = string.Empty;
    public string image_thumbnail_path = string.Empty;
    public string image_contents_path = string.Empty;
    public string audio_thumbnail_path = string.Empty;
    public string audio_contents_path = string.Empty;
    public string layout = "default";
    public float image_size = 100;
    public float icon_size = 100;
    public float size = 80;
}
