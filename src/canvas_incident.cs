/*
 * Incident notice. On start it shows the latest incident's type with a fixed apology, or empty
 * text when there is none. The OK callback hides this canvas's GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class canvas_incident : canvas_base
{
    private Text incident_text;

    public override void on_start()
    {
        base.on_start();

        init_events();
        init_ui();
    }

    void init_events()
    {
        EventManager.get_instance().add_callback("on_incident_ok", (data) =>
        {
            on_incident_ok();
        });
    }

    void on_incident_ok()
    {
        this.gameObject.SetActive(false);
    }

    void init_ui()
    {
        incident_text = gameObject.find_from_children("incident_text").GetComponent<Text>();
        incident_text.text = string.Empty;

        // Reads the incident once at start; later incidents do not update the text, since
        // update_ui is empty.
        if (IncidentManager.get_instance().latest_incident != null)
        {
            incident_text.text = IncidentManager.get_instance().latest_incident.incident_type + " is occured.\n" +
            "This error is reported to app developer.\n"+ 
            "Sorry for your inconvenience.";
        }
    }

    public override void on_update()
    {
        base.on_update();

        update_ui();
    }

    void update_ui()
    {

    }
}
