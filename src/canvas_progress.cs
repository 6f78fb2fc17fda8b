/*
 * Progress screen for zip extraction: each update copies VideoManager's percentage into the slider
 * and the label.
 */
using UnityEngine;
using UnityEngine.UI;
using Parse;

public class canvas_progress : canvas_base
{
    private Slider progress_slider;
    private Text local_progress_text;

    public override void on_start()
    {
        base.on_start();

        init_events();
        init_ui();
    }

    void init_events()
    {
    }

    void init_ui()
    {
        progress_slider = gameObject.find_from_children("progress_slider").GetComponent<Slider>();
        progress_slider.value = 0;

        local_progress_text = gameObject.find_from_children("progress_text").GetComponent<Text>();
        local_progress_text.text = string.Empty;
    }

    public override void on_update()
    {
        base.on_update();

        update_ui();
    }

    void update_ui()
    {
        // Skips until init_ui has found the label.
        if (local_progress_text != null)
        {
            // Divides by 100: a progress of 45 gives slider value 0.45 and the text "Optimizing
            // ... 45%".
            progress_slider.value = VideoManager.get_instance().extract_zip_progress / 100.0f;

            local_progress_text.text = "Optimizing ... " + 
                VideoManager.get_instance().extract_zip_progress + "%";
        }
    }
}
