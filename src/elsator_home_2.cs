/*
 * A home screen that, beyond the base home setup, puts branding images onto scene objects for the
 * current home template. It also adds handlers for branding entry 81, which opens a link and hides
 * its button when the about page is off.
 */
using System;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using GameEvent = UnityEngine.Events.UnityEvent;

using Parse;

public class elsator_home_2 : elsator_home
{
	protected override void init_ui()
	{
		base.init_ui();
		init_template_ui();
	}

	void init_template_ui()
	{
		Debug.Log("init_template_ui "+GameObject.Find("elsator_home_2"));
		int template_level_id = ElsatorTemplateLevel.get_home_template().template_level_id;
		
		Debug.Log("template_level_id_"+template_level_id);
		// Branding levels are tied to the template by the subcategory string "template_level_id_"
		// plus the template's id.
		foreach(ElsatorBrandingLevel branding_level in DataManager.get_instance().branding_levels.Where(b => b.subcategory == "template_level_id_"+template_level_id))
		{
			if(branding_level.element == "image")
			{
				// Only the first branding for a level is used.
				ElsatorBranding branding = DataManager.get_instance().brandings.FirstOrDefault(br => br.branding_level_id == branding_level.branding_level_id);
				
				if(branding != null && branding.file != null)
				{
					// The level's tag is the name of the scene object that shows the image.
					GameObject gameObject = GameObject.Find(branding_level.tag);
					
					if(gameObject != null)
					{
						RawImage image = gameObject.GetComponent<RawImage>();
						
						if(image != null)
						{
							branding.file.assign_image(image, true, null);

							// An optional sibling named with an "_off" suffix gets the same image
							// at 40% opacity.
							GameObject gameObject_off = GameObject.Find(branding_level.tag + "_off");

							if(gameObject_off != null)
							{
								RawImage image_off = gameObject_off.GetComponent<RawImage>();

								branding.file.assign_image(image_off, true, ri => 
								{
									ri.color = new Color(1.0f, 1.0f, 1.0f, 0.4f);
								});
								
							}
						}
					}
				}
			}
		}
	}

	protected override void init_events()
	{
		base.init_events();

		EventManager.get_instance().add_callback("on_branding_81", on_branding_81);
		EventManager.get_instance().add_callback("on_branding_81_start", on_branding_81_start);
	}

	/// <summary>
	/// Opens the text of branding 81 as a URL.
	/// </summary>
	public void on_branding_81(System.Object data)
	{
		Application.OpenURL(ElsatorBranding.get_text(81, true));
	}

	public void on_branding_81_start(System.Object data)
	{
		// The sender object is the one hidden; it is expected to be a GameObject.
		if(!Core.get_instance().enable_on_about)
		{
			(data as GameObject).SetActive(false);
		}
	}
}
