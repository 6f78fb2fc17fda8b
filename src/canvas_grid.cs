/*
 * Paged 3 by 3 grid of folders or medias, chosen by branding text. on_start registers the page
 * callbacks, fills instances, then builds page 0. Paging destroys the current items and builds the
 * requested page, and first_item_index and the item count decide whether the previous and next
 * buttons are shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using Parse;

public class canvas_grid : canvas_base
{
    private int active_page = 0;
    public GameObject scroll_contents;
    public GameObject on_page_previous_object;
    public GameObject on_page_next_object;
    int x_grid = 3;
    int y_grid = 3;
    /// <summary>
    /// Must equal x_grid times y_grid, since both the page start and the button checks use it.
    /// </summary>
    int per_page_item_count = 9;
    private List<ElsatorBase> instances = new List<ElsatorBase>();
    private int first_item_index = 0;
    private int last_item_index = 0;

    float x_offset = 225;
    float y_offset = 135;
    private List<GameObject> grid_items = new List<GameObject>();

    public override void on_start()
    {
        base.on_start();

        init_events();
        init_data();
        init_ui();
    }

    void init_events()
    {
        EventManager.get_instance().add_callback("on_page_previous", (data) =>
        {
            on_page_previous();
        });

        EventManager.get_instance().add_callback("on_page_next", (data) =>
        {
            on_page_next();
        });


        EventManager.get_instance().add_callback("on_grid_item", (data) =>
        {
        });
    }

    void init_data()
    {
        instances.Clear();

        // Only "folder" selects folders; any other value lists medias.
        string type = ElsatorBranding.get_text((int)ElsatorBranding.BrandingIndex.grid_content_type, true);
        switch (type)
        {
            case "folder":
                {
                    foreach (ElsatorFolder folder in DataManager.get_instance().folders)
                    {
                        instances.Add(folder);
                    }
                }
                break;
            case "media":
            default:
                {
                    foreach (ElsatorMedia media in DataManager.get_instance().medias)
                    {
                        instances.Add(media);
                    }
                }
                break;
        }
    }

    void init_ui()
    {
        init_grids(active_page);
    }

    public override void on_update()
    {
        base.on_update();

        update_ui();
    }

    void update_ui()
    {

    }

    void init_grids(int page = 0)
    {
        GameObject prefab = Resources.Load("Prefabs/canvas_element/on_grid_item") as GameObject;

        // Page start index: page 2 starts at item 18.
        first_item_index = page * per_page_item_count;

        for (int i = 0; i < y_grid; i++)
        {
            for (int j = 0; j < x_grid; j++)
            {
                // Row-major index on the page: page 1, row 2, column 0 gives 0 + 6 + 9 = 15.
                int item_index = j + i * x_grid + page * per_page_item_count;
                // Cells past the last instance are skipped, so the final page can be partly empty.
                if (item_index >= instances.Count)
                {
                    continue;
                }

                last_item_index = item_index;

                GameObject grid = GameObject.Instantiate(prefab, this.scroll_contents.transform) as GameObject;
                RectTransform grid_rect = grid.GetComponent<RectTransform>();
                // Centers the grid on the prefab position: column 0 shifts left by 225, and row 0
                // shifts up by 135.
                int x_pos = j - 1;
                int y_pos = 1 - i;
                grid_rect.localPosition += new Vector3(x_offset * x_pos, y_offset * y_pos, 0);

                grid_items.Add(grid);
                init_grid_item(item_index, grid, instances[item_index]);
            }
        }

        update_on_page_previous();
        update_on_page_next();
    }

    void init_grid_item(int item_index, GameObject item_object, ElsatorBase instance)
    {
        item_object.name = "on_focus_button_pressed";

        item_object.SetInstance(instance);

        RawImage raw_image = item_object.GetComponent<RawImage>();
        raw_image.color = Color.white;

        // Medias use their own thumbnail; other instances, such as folders, show their file's
        // image.
        ElsatorMedia media = instance as ElsatorMedia;
        if (media != null)
        {
            media.assign_thumbnail(raw_image);
        }
        else
        {
            instance.file.assign_image(raw_image);
        }

        Text[] texts = item_object.GetComponentsInChildren<Text>();
        for (int j = 0; j < texts.Length; j++)
        {
            texts[j].text = string.Empty;
            // Labels appear only when the set_label_caption branding is on, and only for medias;
            // otherwise each text stays empty.
            if (ElsatorBranding.get_bool((int)ElsatorBranding.BrandingIndex.set_label_caption, true))
            {
                if (media != null) {
                    texts[j].text = media.label;
                }
            }
        }
    }

    void clear_grids()
    {
        // Paging calls this first so that the old page's items do not remain under the new ones.
        foreach (GameObject go in grid_items)
        {
            GameObject.Destroy(go);
        }
        grid_items.Clear();
    }

    void update_on_page_previous()
    {
        // Page 0 starts at item 0, so the previous button is hidden there.
        if (first_item_index <= 0)
        {
            on_page_previous_object.SetActive(false);
            return;
        }

        on_page_previous_object.SetActive(true);
    }

    void on_page_previous()
    {
        clear_grids();
        active_page -= 1;
        // Clamped so the page never drops below 0.
        if (active_page < 0)
        {
            active_page = 0;
        }
        init_grids(active_page);
    }

    void update_on_page_next()
    {
        // Next is shown only if items remain past this page. With 10 instances, page 0 checks 9 <
        // 10 and shows it, and page 1 checks 18 and hides it.
        int temp = (active_page + 1) * per_page_item_count;
        if (instances.Count <= temp)
        {
            on_page_next_object.SetActive(false);
            return;
        }

        on_page_next_object.SetActive(true);
    }

    void on_page_next()
    {
        clear_grids();
        // There is no upper bound here; update_on_page_next hides the button on the last page.
        active_page += 1;
        init_grids(active_page);
    }
}
