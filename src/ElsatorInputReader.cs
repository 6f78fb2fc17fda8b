/*
 * Data holder for an input element. Apart from type "input", its fields and defaults match
 * ElsatorLinkReader, and fill is inherited.
 */
using Parse;

public class ElsatorInputReader : ElsatorBaseReader
{
    public string type = "input";
    public float offset_x;
    public float offset_y;
    public float offset_x_view;
    public float offset_y_view;
    public float offset_x_ratio;
    public float offset_y_ratio = 50;
    public bool use_label = true;
    public string icon_thumbnail_path = string.Empty;
    public string icon_contents_path = string.Empty;
    public bool icon_streaming = false;
    public float icon_size = 100;
    public float size = 80;
}
