/*
 * Lays out one page of a category's movies as a 4 by 4 grid of focus buttons, plus page buttons.
 * show destroys the GameObjects built last time and rebuilds the current page, so it can be called
 * again after page changes; apply does the same or only clears, depending on a visibility flag.
 * Positions come from the active ElsatorSceneLevel's width and height, and every item is built
 * twice, the second copy shifted by half the scene width. The page buttons raise on_page_next or
 * on_page_previous through EventManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ElsatorCategoryLevel
{
    public string name = string.Empty;

    public string icon_path = string.Empty;

    public string icon_url = string.Empty;

    public int page = 0;

    public List<ElsatorMovie> movies = new List<ElsatorMovie>();

    private int x_max = 4;

    private int y_max = 4;

    /// <summary>
    /// Every GameObject built by create; destroy removes them all, so each rebuild starts empty.
    /// </summary>
    private List<GameObject> children = new List<GameObject>();

    private bool visibility = true;

    public ElsatorCategoryLevel() { }

    public static ElsatorCategoryLevel get_finder_category() {
        // First category named "finder", or null if none exists.
        return DataManager.get_instance().category_levels.FirstOrDefault(c => {
            return c.name == "finder";
        });
    }

    public void show(GameObject parent = null) {
        destroy();
        create(parent);
    }

    private void destroy() {
        foreach (GameObject go in children) {
            UnityEngine.Object.Destroy(go);
        }
        children.Clear();
    }

    public void apply(GameObject parent, bool vis) {
        if (vis) {
            show(parent);
        } else {
            destroy();
        }
    }

    private void create(GameObject parent = null) {
        visibility = true;

        float dx = ElsatorSceneLevel.get_active().width / 18.0f;
        float dy = ElsatorSceneLevel.get_active().height / 14.0f;

        // Index of this page's first movie, e.g. page 2 starts at 2 * 4 * 4 = 32.
        int temp = page * x_max * y_max;
        int j = 0;

        for (int y = 0; y < y_max; y++) {
            for (int x = 0; x < x_max; x++) {
                int i = x + y * x_max + temp;


                if (i < movies.Count) {
                    // Column offset in dx steps, centred on zero: x = 0..3 gives -1.5, -0.5, 0.5
                    // and 1.5. Rows work the same way, lifted by half the scene height.
                    float angle = (x - x_max / 2.0f + 0.5f) * dx;
                    float altitude = ((y - y_max / 2.0f + 0.5f) * dy)+ ElsatorSceneLevel.get_active().height / 2.0f;
                    children.Add(movies[i].create(parent, angle, altitude));
                    angle = (x - x_max / 2.0f + 0.5f) * dx+ElsatorSceneLevel.get_active().width / 2.0f;
                    children.Add(movies[i].create(parent, angle, altitude));
                }
                // j ends as the page's last index, page * 16 + 15, whether or not a movie sits
                // there.
                j = i;
            }
        }

        // True when more movies follow this page: on page 0, 20 movies give 20 > 16 and a Next
        // button, while exactly 16 give none.
        if (movies.Count > j + 1) {
            float angle = (2 - x_max / 2.0f + 0.5f) * dx;
            // This row sits 3 dy below centre, under the lowest movie row at -1.5 dy. Next uses
            // the +0.5 dx column and Previous the -0.5 dx column, all at radius 500.
            float altitude = ((-1 - y_max / 2.0f) * dy) + ElsatorSceneLevel.get_active().height / 2.0f;
            children.Add(create_page_button(ElsatorSceneLevel.get_spherical_position(angle, altitude, 500.0f), "on_page_next", "Next Page", "Textures/filtered/android_icons_white/ic_action_next_item", parent));


            angle = (2 - x_max / 2.0f + 0.5f) * dx + ElsatorSceneLevel.get_active().width / 2.0f;
            children.Add(create_page_button(ElsatorSceneLevel.get_spherical_position(angle, altitude, 500.0f), "on_page_next", "Next Page", "Textures/filtered/android_icons_white/ic_action_next_item", parent));
        }

        if (this.page > 0) {
            float angle = (1 - x_max / 2.0f + 0.5f) * dx;
            float altitude = ((-1 - y_max / 2.0f) * dy) + ElsatorSceneLevel.get_active().height / 2.0f;
            children.Add(create_page_button(ElsatorSceneLevel.get_spherical_position(angle, altitude, 500.0f), "on_page_previous", "Previous Page", "Textures/filtered/android_icons_white/ic_action_previous_item", parent));


            angle = (1 - x_max / 2.0f + 0.5f) * dx + ElsatorSceneLevel.get_active().width / 2.0f;
            children.Add(create_page_button(ElsatorSceneLevel.get_spherical_position(angle, altitude, 500.0f), "on_page_previous", "Previous Page", "Textures/filtered/android_icons_white/ic_action_previous_item", parent));
        }


    }

    private GameObject create_page_button(Vector3 position, string eventname, string label, string icon, GameObject parent = null)
    {
        var p2 = FocusButtonUtil.create_focus_button(
            position,
            (target) => {
                // The clicked target is passed on as the event data.
                EventManager.get_instance().execute(eventname, target);
            },
            2.5f,
            90,
            "Prefabs/FocusButtonElsatorButton",
            false,
            (t, f) => { },
            (t, f) => { },
            (t, f) => { },
            (t, f) => { },
            true,
            false);
        // parent must not be null here despite its default, since its transform is read.
        p2.transform.parent = parent.transform;
        GameObject basew2 = p2.transform.Find("GameObject").Find("Plane").gameObject;
        basew2.GetComponent<Renderer>().material.mainTexture = Resources.Load(icon) as Texture2D;
        var lb = p2.GetComponentInChildren<UnityEngine.UI.Text>();
        if (lb != null) {
            lb.text = label;
            lb.fontSize = 12;
        }
        apply_focus(p2);
        p2.SetInstance(this, true);
        return p2;
    }

    void apply_focus(GameObject button)
    {
        // Assumes the prefab carries FocusButtonDependOnOtherBehaviour; it receives Core's shared
        // focus_behaviour only when Core has one.
        if (Core.get_instance().focus_behaviour != null)
        {
            var focus = button.GetComponent<FocusButtonDependOnOtherBehaviour>();
            focus.focus_behaviour = Core.get_instance().focus_behaviour;
        }
    }
}
