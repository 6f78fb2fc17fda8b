/*
 * A branding step that moves on to the next branding on user choice or when caching is done. Its
 * events can set dual view or the head-tracking mode before moving on. init_ui fills the
 * background images from the active branding's children, hiding the dual-view variant that does
 * not match the setting. It also moves on at once if the cache is full or offline. on_update keeps
 * the slider showing cache progress and moves on when it reaches 1. on_next's guard makes all of
 * these paths advance one time in total.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class elsator_next_simple : elsator_base
{
	Slider download_slider;
	Dictionary<string, RawImage> images = new Dictionary<string, RawImage>();
	bool gone_on = false;

    public override void on_start()
    {
        base.on_start();
        init_events();
        init_ui();
    }

    void init_events()
    {
        EventManager.get_instance().add_callback("on_next", (d) =>
        {
            on_next();
        });

		EventManager.get_instance().add_callback("on_dualview_on", (d) =>
        {
            Core.get_instance().dual_view = true;
			on_next();
        });

		EventManager.get_instance().add_callback("on_dualview_off", (d) =>
        {
			Core.get_instance().dual_view = false;
			on_next();
        });

		EventManager.get_instance().add_callback("on_gyro_on", (d) =>
        {
			Core.get_instance().headtracking_mode = VRUtils.VRHeadTrakingMode.Rich;
			on_next();
        });

		EventManager.get_instance().add_callback("on_gyro_off", (d) =>
        {
			Core.get_instance().headtracking_mode = VRUtils.VRHeadTrakingMode.Nothing;
			on_next();
        });
    }

	/// <summary>
	/// Once per screen: the checks at start and in the same frame's update would otherwise skip
	/// the following branding.
	/// </summary>
	void on_next()
    {
        if (gone_on) return;
        gone_on = true;
        ElsatorBranding.on_next_branding();
    }

	void init_ui()
	{
		// find_image can give null here; the dictionary still holds the key so the branding loop
		// can skip it.
		images["background_image"] = find_image("background_image");
		images["background_image_dualview_on"] = find_image("background_image_dualview_on");
		images["background_image_dualview_off"] = find_image("background_image_dualview_off");
		
        foreach(ElsatorBranding branding in ElsatorBranding.active_branding.children)
        {
			// Every child branding needs a matching level, or the next line throws.
			ElsatorBrandingLevel branding_level = DataManager.get_instance().branding_levels.FirstOrDefault(bl => bl.branding_level_id == branding.branding_level_id);
			
			// The level's tag picks the target image, and only images that exist and were not
			// hidden are filled.
			if(branding_level.element == "image" && branding.file != null && images.ContainsKey(branding_level.tag) && images[branding_level.tag] != null)
			{
				branding.file.assign_image(images[branding_level.tag], true, null);
			}
        }

		GameObject gameObject = GameObject.Find("download_slider");
		
		if(gameObject != null)
		{
            download_slider = gameObject.GetComponent<Slider>();
			// The slider is set before the checks below, so it shows the cache level even when the
			// screen moves on at once.
			download_slider.value = Core.get_instance().cache_file_manager.visual_progress();
			if(Core.get_instance().cache_file_manager.visual_progress() >= 1.0f)
			{
				on_next();
			}

			// Offline there is nothing more to download, so the screen moves on.
			if(!Core.get_instance().cache_file_manager.is_online())
			{
				on_next();
			}
        }
	}

	RawImage find_image(string key)
	{
		GameObject gameObject = GameObject.Find(key);
		
		if(gameObject != null)
		{	
			// Dual-view variants are hidden, and give null, when they do not match Core.dual_view;
			// other keys are returned as found.
			if(key.Contains("dualview_on"))
			{
				if(!Core.get_instance().dual_view)
				{
					gameObject.SetActive(false);
					return null;
				}
			}
			else if(key.Contains("dualview_off"))
			{
				if(Core.get_instance().dual_view)
				{
					gameObject.SetActive(false);
					return null;
				}
			}

			return gameObject.GetComponent<RawImage>();
		}

		return null;
	}

	public override void on_update()
	{
		base.on_update();

		// With no slider in the scene, only the start checks and events can move on.
		if(download_slider != null)
        {
            download_slider.value = Core.get_instance().cache_file_manager.visual_progress();
			if(Core.get_instance().cache_file_manager.visual_progress() >= 1.0f)
			{
				on_next();
			}
        }
	}	
}
