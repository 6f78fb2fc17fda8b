/*
 * Looks up branding entries by branding level id in DataManager's lists; each entry holds
 * configurable text, flags and template links. The static getters read a value by id with a
 * fallback: text falls back to the level placeholder, while bools and floats fall back to a given
 * default. The ordered before_brandings list forms a sequence that on_next_branding and back walk,
 * and active_branding marks the current step. After the last step, control passes to a media
 * viewer.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class ElsatorBranding : ElsatorBase
{	
	public enum BrandingIndex
	{
		grid_content_type = 320,
		set_label_caption = 321,
		submit_placeholder = 322
	}

	/// <summary>
	/// Marks the current step in before_brandings; on_next_branding dereferences it, so it must be
	/// set first.
	/// </summary>
	public static ElsatorBranding active_branding = null;

	public int branding_level_id = -1;
	public int template_level_id = -1;

	public string thumbnail_path = string.Empty;
	public string preview_path = string.Empty;
	public string contents_path = string.Empty;

	public string text = string.Empty;
	public bool enable = true;

	public ElsatorTemplate template;

	public string parent = string.Empty;
	public int order = -1;

	public bool removed = false;
	public bool multiple = false;

	public List<ElsatorBranding> children = new List<ElsatorBranding>();
			
	public ElsatorMedia template_media;
	
	public ElsatorBranding ()
	{
	}
		
	/// <summary>
	/// With home skipping on, the template media opens directly; otherwise the router loads the
	/// scene of this entry's template level.
	/// </summary>
	public void navigate()
	{
		if (Core.get_instance ().skip_home_enabled ()) 
		{
			template_media.navigate ();
		} 
		else 
		{
			Debug.Log ("active_media + " + ElsatorMedia.active_media?.file.safe_name);

			Router.get_instance ().nagivate (this.template_level ().scene_name);
		} 
	}

	/// <summary>
	/// At the first step, or when this entry is not in the list, back raises on_home instead.
	/// </summary>
	public void back()
	{
		ElsatorBranding previous = this.get_previous();

		if (previous != null) 
		{
			active_branding = previous;
			active_branding.navigate ();
		} 
		else 
		{		
			EventManager.get_instance ().execute ("on_home", null);
		}
	}

	public ElsatorBranding get_next()
	{
		// IndexOf returns -1 when the entry is absent, so an entry outside the list gets the first
		// entry as its next.
		var next_index = DataManager.get_instance ().before_brandings.IndexOf (this) + 1;

		if (DataManager.get_instance ().before_brandings.Count > next_index) 
		{
			return DataManager.get_instance ().before_brandings [next_index];
		} 

		return null;
	}

	public ElsatorBranding get_previous()
	{
		var previous_index = DataManager.get_instance ().before_brandings.IndexOf (this) - 1;

		if (previous_index > -1) 
		{
			return DataManager.get_instance ().before_brandings [previous_index];
		} 

		return null;
	}

	public ElsatorTemplateLevel template_level()
	{
		return DataManager.get_instance ().template_levels.FirstOrDefault(t => t.template_level_id == this.template_level_id);
	}
		
	public override CacheFileRequest download_required()
	{
		CacheFileRequest request = new CacheFileRequest ();

		ElsatorBrandingLevel level = DataManager.get_instance ().branding_levels.FirstOrDefault(b => b.branding_level_id == this.branding_level_id);

		// Files belonging to levels marked packaged are not added to the request.
		if (this.file != null && level.packaged == false) 
		{
			request.merge (this.file, true);
		}

		return request;
	}

	public static ElsatorBranding get(int branding_level_id)
	{		
		ElsatorBranding elsator_branding = DataManager.get_instance ().brandings.FirstOrDefault (b => b.branding_level_id == branding_level_id);

		return elsator_branding;
	}

	public ElsatorBrandingLevel get_level()
	{		
		ElsatorBrandingLevel elsator_branding = DataManager.get_instance ().branding_levels.FirstOrDefault (b => b.branding_level_id == this.branding_level_id);

		return elsator_branding;
	}

	/// <summary>
	/// A configured entry wins even when its text is empty. The placeholder is used only when there
	/// is no entry and want_default is true.
	/// </summary>
	public static string get_text(int branding_level_id, bool want_default = true)
	{
		ElsatorBranding branding = ElsatorBranding.get (branding_level_id);

		if (branding != null) 
		{
			return branding.text;
		} 

		if (want_default) 
		{
			ElsatorBrandingLevel level = DataManager.get_instance().branding_levels.FirstOrDefault (b => b.branding_level_id == branding_level_id);

			if (level != null) 
			{
				return level.placeholder;
			}
		}

		return string.Empty;
	}

	public static bool get_bool(int branding_level_id, bool default_value = false)
	{
		Debug.Log ("branding_level_id : " + branding_level_id);

		ElsatorBranding branding = ElsatorBranding.get (branding_level_id);

		if (branding != null) 
		{
			return branding.enable;
		} 

		return default_value;
	}

	public static float get_float(int branding_level_id, float default_value)
	{
		ElsatorBranding branding = ElsatorBranding.get (branding_level_id);

		if (branding != null) 
		{
			// float.Parse uses the current culture and throws on text that is not a number.
			return float.Parse (branding.text);
		} 

		return default_value;
	}

	/// <summary>
	/// The configured text, or else the level's placeholder, as a number.
	/// </summary>
	public static float get_float(int branding_level_id)
	{
		// An id with neither an entry nor a level yields an empty string here, and float.Parse
		// throws on it.
		return float.Parse (get_text (branding_level_id, true));
	}

	public static void on_next_branding()
	{
		ElsatorBranding next = active_branding.get_next ();

		if(next == null)
		{			
			// A media whose _id is template_media counts as none, so the first media is chosen
			// instead.
			if (ElsatorMedia.active_media == null || (ElsatorMedia.active_media != null && ElsatorMedia.active_media._id == "template_media"))
			{
				Debug.Log (" ElsatorMedia.active_media is null");
				
				ElsatorMedia.active_media = ElsatorMedia.get_first ();
			} 
			else 
			{
				Debug.Log (" ElsatorMedia.active_media is NOT null");
				Debug.Log (" ElsatorMedia.active_media is " + ElsatorMedia.active_media.file.safe_name);
			} 

			ElsatorMedia.active_media.start_viewer ();
		}
		else
		{						
			active_branding = next;							

			// In dual view, template level 3 steps are skipped by recursing to the following step;
			// several such steps in a row are skipped one after another.
			if (active_branding.template_level_id == 3 && Core.get_instance().dual_view) 
			{
				ElsatorBranding.on_next_branding ();
			} 
			else 
			{
				active_branding.navigate ();
			} 
		}
	}
}
