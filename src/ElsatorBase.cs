/*
 * Holds the shared data for content elements: ids, page, attached files, icons, audio tracks,
 * colors and child lists that subclasses fill and read. It also decides whether a download prompt
 * is needed by combining core settings with download_required. When asked, it reports a screen
 * view to the configured analytics services.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class ElsatorBase
{	
	public ElsatorMedia media;
	public ElsatorHotspot parent_hotspot;

	public string _id = string.Empty;
	public string hash = string.Empty;
	public string page = string.Empty;

	public ElsatorFile file;		
	public List<ElsatorBase> children = new List<ElsatorBase>();

	public ElsatorInput relative_input;

	public List<ElsatorBase> relative_inputs = new List<ElsatorBase> ();

	public ElsatorFile icon;
	public List<ElsatorFile> icons = new List<ElsatorFile>();
	public float icon_size = 100;

	public ElsatorFile image;
	public ElsatorFile audio;
	public ElsatorFile music;

	public ElsatorMedia destination;

	public float size = 80;

	public Color label_color = Color.white;
	public Color text_color = Color.white;
	public Color icon_color = Color.white;

	public ElsatorFile spatial_audio;
	public ElsatorFile spatial_fl;
	public ElsatorFile spatial_fr;
	public ElsatorFile spatial_bl;
	public ElsatorFile spatial_br;

	public ElsatorFile icon0;
	public ElsatorFile icon1;
	public ElsatorFile icon2;
	public ElsatorFile icon3;

	public List<ElsatorFile> audios = new List<ElsatorFile>();
	public ElsatorFile audio0;

	public ElsatorEffect effect_press;
	public ElsatorFile on_focus_image;

	public ElsatorBase()
	{
	}

	/// <summary>
	/// Subclasses return a short name that is used in event names and in internal tracking; the
	/// base returns empty.
	/// </summary>
	public virtual string get_class_name()
	{
		return string.Empty;
	}
			
	/// <summary>
	/// The prompt is skipped when home skipping is on or when the cache manager already allows
	/// career network use. Otherwise the answer follows whether download_required reports anything
	/// to fetch.
	/// </summary>
	public virtual bool dialog_required()
	{			
		if (Core.get_instance ().skip_home_enabled ()) 
		{
			return false;
		} 

		if (Core.get_instance ().cache_file_manager.allow_career_network) 
		{
			return false;
		}

		return this.download_required ().required;
	}

	/// <summary>
	/// The base reports an empty request; subclasses that carry files override this.
	/// </summary>
	public virtual CacheFileRequest download_required()
	{        
        return new CacheFileRequest();
	}

	public virtual void track_google_analytics()
	{
		// Each analytics service logs only when both its branding text and this page are
		// non-empty.
		string screenName = ElsatorBranding.get_text (83, false);
	
		if (screenName != string.Empty && this.page != string.Empty) 
		{
			GoogleAnalytics.get_instance ().LogScreen (this.page, screenName, string.Empty, string.Empty, string.Empty);
		}

		string adobeScreenName = ElsatorBranding.get_text (197, false);
		if (adobeScreenName != string.Empty && this.page != string.Empty) 
		{
			AdobeAnalytics.get_instance ().LogScreen (this.page, adobeScreenName);
		}

		// Internal tracking runs on every call, whatever the branding says.
		this.track_internal_google_analytics ();
	}

	protected void track_internal_google_analytics()
	{
		string trackingCode = "UA-00000000-0";
		// Logs the class name as the screen, with the app version attached.
		GoogleAnalytics.get_instance().LogScreen(this.get_class_name(), trackingCode, "","", Core.get_instance().version_app); 
	}

	public virtual bool is_true()
	{
		return false;
	}
		
}
