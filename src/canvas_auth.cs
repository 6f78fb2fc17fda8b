/*
 * On-screen number pad for entering an end-user id. on_start registers the event callbacks, then
 * builds eleven keys whose names carry their index. A key press appends a digit or, for key 10,
 * deletes the last one. on_input_done hands the typed text to LoggingManager and advances to the
 * next branding, and each update shows the placeholder only while the field is empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class canvas_auth : canvas_base
{
    private Text input_text;
    private Text placeholder_text;

    public override void on_start()
    {
        base.on_start();

        init_events();
        init_ui();
    }

    void init_events()
    {
        EventManager.get_instance().add_callback("on_input_done", (data) =>
        {
            on_input_done();
        });

        // The callbacks for on_input_0 through on_input_10 match the names that init_inputs gives
        // the keys.
        for (int i = 0; i < 11; i++)
        {
            EventManager.get_instance().add_callback("on_input_" + i, (data) =>
            {
                on_input(data);
            });
        }
    }

    void on_input(object data)
    {
        GameObject go = data as GameObject;
        // The pressed object arrives as data, and its name gives the key: "on_input_7" gives 7.
        string name = go.name.Replace("on_input_", string.Empty);
        int number = int.Parse(name);
        input(number);
    }

    void on_input_done()
    {
        LoggingManager.get_instance().update_enduser_id(input_text.text);

        ElsatorBranding.on_next_branding();
    }

    void input(int value)
    {
        // Key 10 acts as backspace and does nothing when the field is already empty.
        if (value == 10)
        {
            if (input_text.text.Length > 0)
            {
                input_text.text = input_text.text.Substring(0, input_text.text.Length - 1);
            }
        }
        else
        {
            input_text.text += value.ToString();
        }
    }

    void init_ui()
    {
        input_text = gameObject.find_from_children("input_text").GetComponent<Text>();
        input_text.text = string.Empty;

        placeholder_text = gameObject.find_from_children("placeholder_text").GetComponent<Text>();
        placeholder_text.text = ElsatorBranding.get_text((int)ElsatorBranding.BrandingIndex.submit_placeholder, true);

        init_inputs();
    }

    public override void on_update()
    {
        base.on_update();

        update_ui();
    }

    void update_ui()
    {
        if (input_text.text == string.Empty)
        {
            placeholder_text.enabled = true;
        }
        else
        {
            placeholder_text.enabled = false;
        }
    }

    void init_inputs()
    {
        GameObject prefab = Resources.Load("Prefabs/canvas_element/on_input") as GameObject;
        float x_offset = 50;
        float y_offset = 50;

        for (int i = 0; i < 11; i++)
        {
            GameObject grid = GameObject.Instantiate(prefab, this.gameObject.transform) as GameObject;
            RectTransform grid_rect = grid.GetComponent<RectTransform>();
            // Keys are laid out in one row, 50 units apart: key 3 sits 150 to the right of the
            // prefab position.
            grid_rect.localPosition += new Vector3(y_offset * i, 0, 0);

            grid.name = "on_input_" + i;
            string number = i.ToString();

            // Key 10 is labeled "<" to show that it deletes.
            if (i == 10)
            {
                number = "<";
            }

            Text[] texts = grid.GetComponentsInChildren<Text>();
            for (int j = 0; j < texts.Length; j++)
            {
                texts[j].text = number;
            }
        }
    }
}
