/*
 * Describes one branding entry as plain public fields that default to empty strings, -1 ids and
 * false flags, so a JSON fill can set any subset. get looks up an entry by id in DataManager's
 * branding_levels.
 */
using System.Linq;

public class ElsatorBrandingLevel
{
    public int branding_level_id = -1;

    public bool active = true;

    public int order = -1;

    public string parent = string.Empty;

    public string category = string.Empty;

    public string subcategory = string.Empty;

    public string key = string.Empty;

    public string name = string.Empty;

    public string placeholder = string.Empty;

    public string help = string.Empty;

    public string help_image_url = string.Empty;

    public string grade = string.Empty;

    public bool advanced = false;

    public string icon = string.Empty;

    public string type = string.Empty;

    public string element = string.Empty;

    public string deploy_action = string.Empty;

    public string tag = string.Empty;

    public bool multiple = false;

    public string deploy_target = string.Empty;

    public bool packaged = false;

    public ElsatorBrandingLevel ()
    {
    }

    /// <summary>
    /// Returns the first entry with this id, or null when none matches.
    /// </summary>
    public static ElsatorBrandingLevel get(int branding_level_id) {
        return DataManager.get_instance().branding_levels.FirstOrDefault(b => {
            return b.branding_level_id == branding_level_id;
        });
    }
}
