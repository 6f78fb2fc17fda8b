/*
 * Base for the canvases. on_start fills default_background when one is set: in scene "cinema_1" it
 * is hidden. Otherwise its RawImage shows the file of branding 6 when there is one, or falls back
 * to a resource named after the tag of branding level 6.
 */
using UnityEngine;
using UnityEngine.UI;
using Parse;

public class canvas_base : parse_base
{
    public GameObject default_background;

    public override void on_start()
    {
        base.on_start();

        if (default_background != null)
        {
            init_default_background();
        }
    }

    void init_default_background()
    {
        if (Application.loadedLevelName == "cinema_1")
        {
            default_background.SetActive(false);
            return;
        }

        default_background.SetActive(true);

        ElsatorBrandingLevel level = ElsatorBrandingLevel.get(6);

        // With no level 6, the background stays active with whatever texture it already had.
        if (level == null)
        {
            return;
        }

        RawImage raw_image = default_background.GetComponent<RawImage>();

        ElsatorBranding branding = ElsatorBranding.get(6);

        if (branding != null && branding.file != null)
        {
            branding.file.assign_image(raw_image, true);
            return;
        }

        raw_image.texture = Resources.Load("files/nofilter/" + level.tag) as Texture2D;
    }
}
