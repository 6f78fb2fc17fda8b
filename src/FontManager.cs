/*
 * Loads a Font from Resources by font level id. A positive id found in DataManager's font_levels
 * loads files/nofilter/ plus its label. Any other id, or no match, loads Arial Unicode Dynamic.
 */
using System.Linq;
using UnityEngine;

public class FontManager {
    public FontManager() {
    }

    public static Font load(int font_level_id) {
        if (font_level_id > 0) {

            ElsatorFontLevel font_level = DataManager.get_instance().font_levels.FirstOrDefault(
                a => {
                    return a.font_level_id == font_level_id;
                });

            if (font_level != null) {
                return Resources.Load("files/nofilter/" + font_level.label) as Font;
            }
        }
        // If there is no valid font id, use default
        return Resources.Load("Fonts/Arial Unicode Dynamic") as Font;
    }
}
