/*
 * Base reader for parsed elements: its fields hold string ids, and fill turns them into live
 * objects by looking each id up in the DataManager lists of medias, hotspots, inputs, files and
 * effects. fill also registers the target with its parent hotspot and relative input, collects the
 * icon and audio slots into lists, and converts three color strings through text_to_color.
 * ElsatorMediaReader overrides fill, calls this version first, then converts its own back color.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LitJson;

public class ElsatorBaseReader
{
    public string _id = string.Empty;
    /// <summary>
    /// Each of these string fields holds an id that fill swaps for the matching object. An id with
    /// no match leaves the target field null, since FirstOrDefault then returns the default.
    /// </summary>
    public string media;
    public string parent_hotspot;
    public string relative_input;
    public string file;
    public string icon;
    public string image;
    public string audio;
    public string music;
    public string destination;
    public string spatial_audio;
    public string spatial_fl;
    public string spatial_fr;
    public string spatial_bl;
    public string spatial_br;
    public string icon0;
    public string icon1;
    public string icon2;
    public string icon3;
    public string audio0;
    /// <summary>
    /// Colors arrive as text and stay empty unless set, and text_to_color turns empty text into
    /// white.
    /// </summary>
    public string label_color = string.Empty;
    public string text_color = string.Empty;
    public string icon_color = string.Empty;
    public string effect_press;
    public string on_focus_image;

    public virtual void fill(ElsatorBase target)
    {
        target.media = DataManager.get_instance().medias.FirstOrDefault((i) => i._id == media);

        target.parent_hotspot = DataManager.get_instance().hotspots.FirstOrDefault((i) => {
            return i._id == parent_hotspot;
        });

        // The target joins its parent hotspot's children only when the parent id was found.
        if (target.parent_hotspot != null)
        {
            target.parent_hotspot.children.Add(target);
        }

        target.relative_input = DataManager.get_instance().inputs.FirstOrDefault((i) => {
            return i._id == relative_input;
        });

        // Likewise, the target is added to the relative_inputs list of the input it found.
        if (target.relative_input != null)
        {
            target.relative_input.relative_inputs.Add(target);
        }

        target.file = DataManager.get_instance().files.FirstOrDefault((i) => i._id == file);
        target.icon = DataManager.get_instance().files.FirstOrDefault((i) => i._id == icon);
        target.image = DataManager.get_instance().files.FirstOrDefault((i) => i._id == image);
        target.audio = DataManager.get_instance().files.FirstOrDefault((i) => i._id == audio);
        target.music = DataManager.get_instance().files.FirstOrDefault((i) => i._id == music);

        target.destination = DataManager.get_instance().medias.FirstOrDefault((i) => i._id == destination);

        target.spatial_audio = DataManager.get_instance().files.FirstOrDefault((i) => i._id == spatial_audio);
        target.spatial_fl = DataManager.get_instance().files.FirstOrDefault((i) => i._id == spatial_fl);
        target.spatial_fr = DataManager.get_instance().files.FirstOrDefault((i) => i._id == spatial_fr);
        target.spatial_bl = DataManager.get_instance().files.FirstOrDefault((i) => i._id == spatial_bl);
        target.spatial_br = DataManager.get_instance().files.FirstOrDefault((i) => i._id == spatial_br);

        target.icon0 = DataManager.get_instance().files.FirstOrDefault((i) => i._id == icon0);
        target.icon1 = DataManager.get_instance().files.FirstOrDefault((i) => i._id == icon1);
        target.icon2 = DataManager.get_instance().files.FirstOrDefault((i) => i._id == icon2);
        target.icon3 = DataManager.get_instance().files.FirstOrDefault((i) => i._id == icon3);

        // All four slots are appended in order 0 to 3, with null ones included.
        target.icons.Add(target.icon0);
        target.icons.Add(target.icon1);
        target.icons.Add(target.icon2);
        target.icons.Add(target.icon3);

        target.audio0 = DataManager.get_instance().files.FirstOrDefault((i) => i._id == audio0);

        target.audios.Add(target.audio0);

        target.effect_press = DataManager.get_instance().effects.FirstOrDefault((i) => i._id == effect_press);

        target.on_focus_image = DataManager.get_instance().files.FirstOrDefault((i) => i._id == on_focus_image);

        target.label_color = text_to_color(label_color);
        target.text_color = text_to_color(text_color);
        target.icon_color = text_to_color(icon_color);
    }

    /// <summary>
    /// Parses "rgba(r,g,b,a)": r, g and b are divided by 255, while alpha is used as written. Any
    /// text without "rgba(" gives white. For example, "rgba(255,128,0,0.5)" becomes (1, about
    /// 0.502, 0, 0.5).
    /// </summary>
    public Color text_to_color(string text)
    {
        if (text.Contains("rgba("))
        {
            string rgb = text.Replace("rgba(", string.Empty).Replace(")", string.Empty);

            List<string> tryparse_source = new List<string>(rgb.Split(','));

            // InvariantCulture keeps the dot as the decimal separator whatever the device locale,
            // so "0.5" parses the same on every device.
            float r = float.Parse(tryparse_source[0], CultureInfo.InvariantCulture) / 255f;
            float g = float.Parse(tryparse_source[1], CultureInfo.InvariantCulture) / 255f;
            float b = float.Parse(tryparse_source[2], CultureInfo.InvariantCulture) / 255f;
            float a = float.Parse(tryparse_source[3], CultureInfo.InvariantCulture);

            return new Color(r, g, b, a);
        }

        return Color.white;
    }
}
