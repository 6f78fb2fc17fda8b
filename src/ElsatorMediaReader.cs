/*
 * Data holder for a media element: ordering, streaming flags, label, geometry and panoramic
 * settings, audio and music paths, folder, transition and a back color. Its fill override adds one
 * step to the base: it turns fill_back_color into a Color on the ElsatorMedia target.
 */
using UnityEngine;
using Parse;

public class ElsatorMediaReader : ElsatorBaseReader
{
    public string user = string.Empty;
    public string project = string.Empty;
    public string element = "image";
    public int order = 0;
    public string thumbnail_path = string.Empty;
    public string contents_path = string.Empty;
    public bool streaming = false;
    public bool audio_streaming = false;
    public bool music_streaming = false;
    public float offset_y = 0;
    public bool visibile_in_home = false;
    public int timeout = 0;
    public bool use_label = true;
    public string label = string.Empty;
    public string vrtype = string.Empty;
    public string geometry = "default";
    public string panoramic = "360";
    public string audio_thumbnail_path = string.Empty;
    public string audio_contents_path = string.Empty;
    public string music_thumbnail_path = string.Empty;
    public string music_contents_path = string.Empty;
    public bool music_loop = true;
    public float music_volume = 1;
    public bool enable_next = true;
    public string folder = string.Empty;
    public string transition = "none";
    /// <summary>
    /// The default text parses to opaque black, and text without "rgba(" would give white.
    /// </summary>
    public string fill_back_color = "rgba(0,0,0,1)";

    /// <summary>
    /// Target must be a ElsatorMedia; the cast gives null otherwise and the assignment throws.
    /// </summary>
    public override void fill(ElsatorBase target)
    {
        // Base fill runs first and resolves the ids and the three shared colors.
        base.fill(target);

        (target as ElsatorMedia).fill_back_color = text_to_color(fill_back_color);

    }
}
