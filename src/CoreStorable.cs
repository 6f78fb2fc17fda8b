/*
 * Persists a few Core viewer settings to Storable.txt as JSON and copies them back. load reads and
 * parses the file; when the file is missing or fails to parse, it creates defaults and writes them
 * at once. populate pushes the stored values into Core, while save first pulls them from Core and
 * then writes.
 */
using simple_json;
using UnityEngine;

public class CoreStorable {

    private static readonly string storable_path = "Storable.txt";

    public string current_finder_path = string.Empty;

    public int headtracking_mode = 0;

    public float fov = 90.0f;

    public bool use_distortion_correction = false;

    public bool use_sticky_screen = false;

    public bool show_list_on_finished = false;

    public bool hide_buttons = false;

    public static CoreStorable load ()
    {
        if (file_io_unity.get_instance().Exists(CoreStorable.storable_path)) {
            string json = file_io_unity.get_instance().ReadText(CoreStorable.storable_path);

            try {
                // A file that fails to parse falls through to the defaults below, which then
                // overwrite it.
                return JsonFill.create<CoreStorable>(json);
            } catch {
            }
        }

        CoreStorable result = new CoreStorable();
        // save copies Core's current values over these defaults before writing, so both the file
        // and the returned object hold what Core has now.
        result.save();

        return result;
    }

    public void populate ()
    {
        Core.get_instance().current_finder_path = current_finder_path;
        Core.get_instance().headtracking_mode = (VRUtils.VRHeadTrakingMode)headtracking_mode;
        Core.get_instance().fov = fov;
        Core.get_instance().use_distortion_correction = use_distortion_correction;
        Core.get_instance().use_sticky_screen = use_sticky_screen;
    }

    public void save ()
    {
        current_finder_path = Core.get_instance().current_finder_path;
        headtracking_mode = (int)Core.get_instance().headtracking_mode;
        fov = Core.get_instance().fov;
        use_distortion_correction = Core.get_instance().use_distortion_correction;
        use_sticky_screen = Core.get_instance().use_sticky_screen;

        try { 
            file_io_unity.get_instance().WriteText(CoreStorable.storable_path, JsonFill.instance_to_json_string(this));
        } catch {
        }
    }
}
