/*
 * Plain data holder for an action element, with defaults such as type "link" and method
 * "phonecall". It adds no logic, so fill is inherited unchanged from ElsatorBaseReader and
 * resolves only the shared base fields.
 */
using UnityEngine;
using Parse;

public class ElsatorActionReader : ElsatorBaseReader
{
    public string type = "link";
    public string method = "phonecall";
    public string phone_number = string.Empty;
    public string title = string.Empty;
    public float offset_x;
    public float offset_y;
    public float offset_x_view;
    public float offset_y_view;
    public float offset_x_ratio;
    public float offset_y_ratio = 50;
    public string icon_thumbnail_path = string.Empty;
    public string icon_contents_path = string.Empty;
    public bool icon_streaming = false;
    public float icon_size = 100;
    public string label = string.Empty;
    public float size = 80;
    public string url = string.Empty;
}
