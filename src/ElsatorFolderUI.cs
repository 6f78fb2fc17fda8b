/*
 * Caches the display values for one folder entry in a list: its label and a thumbnail path.
 */
using UnityEngine;

public class ElsatorFolderUI : InstanceUI
{
    public bool updated = false;
    public string name_text = string.Empty;
    public string thumbnail_rawimage = string.Empty;

    /// <summary>
    /// Recomputes only when dirty or force_dirty is set; otherwise updated stays true and later
    /// calls return at once.
    /// </summary>
    public void sync(ElsatorFolder instance, bool force_dirty = false)
    {
        if (dirty || force_dirty)
        {
            updated = false;
        }

        if (updated)
        {
            return;
        }

        if (Core.get_instance().enable_label_in_list)
        {
            name_text = name_text.SetWithDirtyCheck(instance.label, this);
        }
        else
        {
            name_text = name_text.SetWithDirtyCheck(string.Empty, this);
        }

        // Without a file, the thumbnail keeps its previous path. Streaming files use their local
        // URL instead of the bundled path.
        if (instance.file != null)
        {
            string path = "files/nofilter/" + instance.file.get_short_name_without_extension();
            if (instance.file.streaming)
            {
                path = instance.file.local_url(true);
            }

            thumbnail_rawimage = thumbnail_rawimage.SetWithDirtyCheck(path, this);
        }
        updated = true;
    }
}
