/*
 * Loads content records and settings tables into one shared instance, then cross-links them into
 * the graph the rest of the program reads. Content comes either from bundled resources
 * (init_customizes) or from a JSON bundle string (init_customizes_with_bundle); both fill paired
 * lists of reader and model objects and then run post_initialize. post_initialize matches each
 * model to its reader by _id, orders template brandings, drops medias without a file, attaches
 * file renditions and re-points every media reference at the surviving media instances. It sets
 * initialized only after all of this has finished.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using STimer = System.Timers;
using simple_json;
using System;

public class DataManager
{
	// attributes
	public bool initialized;
	/// <summary>
	/// Not set by any method here; initialized is set at the end of post_initialize and
	/// initialize_started at the start of the bundle path.
	/// </summary>
	public bool ready_to_initialize;
	public bool initialize_started;

	/// <summary>
	/// Loaded from the Levels/Tasks resource in both init paths, including the bundle path, which
	/// takes everything else from the bundle.
	/// </summary>
	public List<ElsatorTask> tasks;

	/// <summary>
	/// Model lists; post_initialize rewires the references between them, and medias is filtered
	/// there to entries that have a file.
	/// </summary>
	public List<ElsatorMedia> medias;
	public List<ElsatorHotspot> hotspots;
	public List<ElsatorLink> links;
	public List<ElsatorAction> actions;
	public List<ElsatorInput> inputs;
	public List<ElsatorBranding> brandings;
	public List<ElsatorFolder> folders;
	public List<ElsatorFile> files;
	public List<ElsatorEffect> effects;
	public List<ElsatorQuestion> questions;

	/// <summary>
	/// Reader lists parsed from the same JSON as the matching model lists, so each reader can be
	/// found by the _id of its model in post_initialize.
	/// </summary>
	public List<ElsatorMediaReader> _medias;
	public List<ElsatorHotspotReader> _hotspots;
	public List<ElsatorLinkReader> _links;
	public List<ElsatorActionReader> _actions;
	public List<ElsatorInputReader> _inputs;
	public List<ElsatorBrandingReader> _brandings;
	public List<ElsatorFolderReader> _folders;
	public List<ElsatorEffectReader> _effects;
	public List<ElsatorQuestionReader> _questions;

	/// <summary>
	/// Lookup tables filled only by init_levels from the Levels/Elsator*Level resources.
	/// </summary>
	public List<ElsatorAddonLevel> addon_levels;
	public List<ElsatorAwsLevel> aws_levels;
	public List<ElsatorBrandingLevel> branding_levels;
	public List<ElsatorCategoryLevel> category_levels;
	public List<ElsatorColorLevel> color_levels;
	public List<ElsatorDialogLevel> dialog_levels;
	public List<ElsatorErrorLevel> error_levels;
	public List<ElsatorFeatureLevel> feature_levels;
	public List<ElsatorFontLevel> font_levels;
	public List<ElsatorFontSizeLevel> font_size_levels;
	public List<ElsatorGradeLevel> grade_levels;
	public List<ElsatorIncidentLevel> incident_levels;
	public List<ElsatorLinkLevel> link_levels;
	public List<ElsatorLocationLevel> location_levels;
	public List<ElsatorPlatformLevel> platform_levels;
	public List<ElsatorResourceLevel> resource_levels;
	public List<ElsatorSceneLevel> scene_levels;
	public List<ElsatorSettingLevel> setting_levels;
	public List<ElsatorSidebarLevel> sidebar_levels;
	public List<ElsatorTemplateLevel> template_levels;
	public List<ElsatorTutorialLevel> tutorial_levels;

	/// <summary>
	/// Template brandings picked by add_template_branding, home level first, then additional, each
	/// group sorted by order; cleared at the start of every post_initialize_brandings run.
	/// </summary>
	public List<ElsatorBranding> before_brandings = new List<ElsatorBranding>();

	/// <summary>
	/// Please customize this function !!!
	/// </summary>
	public void init_customizes()
	{
		// Each resource is parsed twice, once as reader type and once as model type, giving two
		// lists with the same _id values; post_initialize depends on this pairing. Files has no
		// reader list.
		Debug.Log ("init_customizes");

		//medias
		_medias = JsonFill.create_from_resource< List<ElsatorMediaReader> >("Levels/Medias");
		_hotspots = JsonFill.create_from_resource< List<ElsatorHotspotReader> >("Levels/Hotspots");
		_links = JsonFill.create_from_resource< List<ElsatorLinkReader> >("Levels/Links");
		_actions = JsonFill.create_from_resource< List<ElsatorActionReader> >("Levels/Actions");
		_inputs = JsonFill.create_from_resource< List<ElsatorInputReader> >("Levels/Inputs");
		_brandings = JsonFill.create_from_resource< List<ElsatorBrandingReader> >("Levels/Brandings");
		_folders = JsonFill.create_from_resource< List<ElsatorFolderReader> >("Levels/Folders");
		_effects = JsonFill.create_from_resource< List<ElsatorEffectReader> >("Levels/Effects");
		_questions = JsonFill.create_from_resource< List<ElsatorQuestionReader> >("Levels/Questions");

		//
		tasks = JsonFill.create_from_resource< List<ElsatorTask> >("Levels/Tasks");
		medias = JsonFill.create_from_resource< List<ElsatorMedia> >("Levels/Medias");
		hotspots = JsonFill.create_from_resource< List<ElsatorHotspot> >("Levels/Hotspots");
		links = JsonFill.create_from_resource< List<ElsatorLink> >("Levels/Links");
		actions = JsonFill.create_from_resource< List<ElsatorAction> >("Levels/Actions");
		inputs = JsonFill.create_from_resource< List<ElsatorInput> >("Levels/Inputs");
		brandings = JsonFill.create_from_resource< List<ElsatorBranding> >("Levels/Brandings");
		folders = JsonFill.create_from_resource< List<ElsatorFolder> >("Levels/Folders");
		effects = JsonFill.create_from_resource< List<ElsatorEffect> >("Levels/Effects");
		questions = JsonFill.create_from_resource< List<ElsatorQuestion> >("Levels/Questions");
		files = JsonFill.create_from_resource< List<ElsatorFile> >("Levels/Files");

		//post
		post_initialize();
	}


	/// <summary>
	/// Will be called from bundle
	/// </summary>
	public void init_customizes_with_bundle( string json_string )
	{
		// Set through the singleton, which is the same object as this one, so callers can see that
		// bundle initialization has begun before it finishes.
		get_instance ().initialize_started = true;

		//
		Debug.Log (json_string);
		Debug.Log ("init_customizes_with_bundle ");

		//
		ElsatorBundle bundle = JsonFill.create< ElsatorBundle >(json_string);
		ElsatorBundleReader bundler = JsonFill.create< ElsatorBundleReader >(json_string);

		//
		Core.get_instance ().user_grade = bundle.user_grade;

		//
		tasks = JsonFill.create_from_resource< List<ElsatorTask> >("Levels/Tasks");

		Debug.Log ("medias:"+bundle.data.medias.Count);
		_medias = bundler.data.medias;
		medias = bundle.data.medias;

		Debug.Log ("hotspots:"+bundle.data.hotspots.Count);
		_hotspots = bundler.data.hotspots;
		hotspots = bundle.data.hotspots;

		Debug.Log ("links:"+bundle.data.links.Count);
		_links = bundler.data.links;
		links = bundle.data.links;

		Debug.Log ("actions:"+bundle.data.actions.Count);
		_actions = bundler.data.actions;
		actions = bundle.data.actions;

		Debug.Log ("inputs:"+bundle.data.inputs.Count);
		_inputs = bundler.data.inputs;
		inputs = bundle.data.inputs;

		Debug.Log ("brandings:"+bundle.data.brandings.Count);
		_brandings = bundler.data.brandings;
		brandings = bundle.data.brandings;

		Debug.Log ("folders:"+bundle.data.folders.Count);
		_folders = bundler.data.folders;
		folders = bundle.data.folders;

		Debug.Log ("effects:"+bundle.data.effects.Count);
		_effects = bundler.data.effects;
		effects = bundle.data.effects;

		Debug.Log ("questions:"+bundle.data.questions.Count);
		_questions = bundler.data.questions;
		questions = bundle.data.questions;

		Debug.Log ("files:" + bundle.data.files.Count);
		files = bundle.data.files;

		// Runs before post_initialize, so it works on the full files list before any media
		// filtering.
		post_files ();
		post_initialize();
	}


	/// <summary>
	/// Post initialize.
	/// </summary>
	private void post_initialize()
	{
		// Step order matters: readers are filled first; brandings come before media filtering;
		// medias without a file are removed before renditions are read through media.file._id;
		// links, actions, inputs and questions are re-pointed only after medias is final.
		Debug.Log ("post_initialize ");

		//
		Debug.Log ("fill media ");
		foreach (ElsatorMedia item in medias) {
			// Expects a reader with the same _id for every model; if none is found, FirstOrDefault
			// returns null and the fill call throws.
			_medias.FirstOrDefault (m => m._id == item._id).fill (item);
		}
		Debug.Log ("fill quetions ");
		foreach (ElsatorQuestion item in questions) {
			_questions.FirstOrDefault (m => m._id == item._id).fill (item);
		}
		Debug.Log ("fill effect ");
		foreach (ElsatorEffect item in effects) {
			_effects.FirstOrDefault (m => m._id == item._id).fill (item);
		}
		//
		Debug.Log ("fill links ");
		foreach (ElsatorLink item in links) {
			_links.FirstOrDefault (m => m._id == item._id).fill (item);
		}
		Debug.Log ("fill hotspot ");
		foreach (ElsatorHotspot item in hotspots) {
			_hotspots.FirstOrDefault (m => m._id == item._id).fill (item);
		}
		Debug.Log ("fill actions ");
		foreach (ElsatorAction item in actions) {
			_actions.FirstOrDefault (m => m._id == item._id).fill (item);
		}
		Debug.Log ("fill inputs ");
		foreach (ElsatorInput item in inputs) {
			_inputs.FirstOrDefault (m => m._id == item._id).fill (item);
		}
		Debug.Log ("fill brandings ");
		foreach (ElsatorBranding item in brandings) {
			_brandings.FirstOrDefault (m => m._id == item._id).fill (item);
		}
		Debug.Log ("fill folders ");
		foreach (ElsatorFolder item in folders) {
			_folders.FirstOrDefault (m => m._id == item._id).fill (item);
		}

		//

		post_initialize_brandings();

		//
		Debug.Log ("media ");
		// Removal goes through a separate list because removing from medias while iterating it
		// with foreach would throw.
		List<ElsatorMedia> remove_list = new List<ElsatorMedia>();
		foreach (ElsatorMedia item in medias) {
			if(item.file == null){
				remove_list.Add(item);
			}
		}
		foreach (ElsatorMedia item in remove_list) {
			medias.Remove(item);
		}
		foreach (ElsatorMedia media in medias) {
			// A file becomes a rendition when its parent equals the media file's _id and its
			// rendition_id contains the media's panoramic value. For example, a media whose file
			// _id is f1 collects every file with parent f1 whose rendition_id contains that
			// panoramic value. Each match takes its streaming and download flags from the media's
			// own file.
			foreach (ElsatorFile file in files.Where(f => f.parent == media.file._id && f.rendition_id.Contains(media.panoramic))) {
				file.streaming = media.file.streaming;
				file.download = media.file.download;
				media.renditions.Add(file);
			}
			Debug.Log ("media.renditions.Count: " + media.renditions.Count);
		}


		Debug.Log ("hotspot ");
		foreach (ElsatorHotspot hotspot in hotspots) {
			if(hotspot.media != null)
				hotspot.media = medias.FirstOrDefault( m => m._id == hotspot.media._id );
		}

		post_initialize_links();

		Debug.Log ("action ");
		foreach (ElsatorAction action in actions) {
			if(action.media != null)
				action.media = medias.FirstOrDefault( m => m._id == action.media._id );
		}

		Debug.Log ("input ");
		foreach (ElsatorInput input in inputs) {
			if(input == null) continue;
			if(input.media == null) continue;
			// The media is resolved first so the fallback below can call get_next on the live
			// instance. If the media was removed, it becomes null and no destination is derived.
			input.media = medias.FirstOrDefault( m => m._id == input.media._id );
			if(input.destination != null)
				input.destination = medias.FirstOrDefault (m => m._id == input.destination._id);
			else if(input.media!=null){
				input.destination = input.media.get_next();
			}
		}

		Debug.Log("question ");
		foreach (ElsatorQuestion question in questions) {
			// Questions with no media are skipped; the others are re-pointed to the instance in
			// medias, or to null if it was removed.
			if(question.media == null) continue;

			Debug.Log("question "+question.media._id);
			question.media = medias.FirstOrDefault( m => m._id == question.media._id );
		}

		//
		initialized = true;
		Debug.Log ("post_initialize completed");
	}


	/// <summary>
	/// Post initialize links
	/// </summary>
	private void post_initialize_links()
	{
		// Same resolution as inputs: the destination is looked up by _id, or else taken from
		// get_next of the resolved media.
		Debug.Log("link ");
		foreach (ElsatorLink link in links) {
			if(link == null) continue;
			if(link.media == null) continue;

			Debug.Log ("link "+link.media._id);
			link.media = medias.FirstOrDefault( m => m._id == link.media._id );
			if(link.destination != null)
				link.destination = medias.FirstOrDefault (m => m._id == link.destination._id);
			else if(link.media!=null){
				link.destination = link.media.get_next();
			}
		}

		//add automatic home links
		if (ElsatorBranding.get_bool (76, true)) {
			foreach (ElsatorMedia media in medias) {
				links.Add (ElsatorLink.add_home (media));
			}
		}
	}


	/// <summary>
	/// Adds the template branding.
	/// </summary>
	/// <param name="branding">Branding.</param>
	private void add_template_branding( ElsatorBranding branding )
	{
		// With skip-home enabled, only templates whose level has app_3d are kept, and each gets a
		// media with _id template_media. Without it, home-level brandings (15) are dropped. Since
		// only levels 15 and 50 are passed in, the non-skip case keeps only level 50.
		ElsatorTemplateLevel template_level = branding.template_level ();
		bool can_add = true;
		
		bool skip_home_enabled = Core.get_instance().skip_home_enabled();
		if (skip_home_enabled)
		{
			if (template_level.app_3d)
			{
				ElsatorMedia media = new ElsatorMedia();
				media.template_branding = branding;
				media.template_level = template_level;
				media._id = "template_media";
				branding.template_media = media;
			}
			else
			{
				can_add = false;
			}
		}
		else if (branding.branding_level_id == 15) {
			can_add = false;
		}
		
		if (can_add) {
			before_brandings.Add( branding );
			Debug.Log("branding: " +branding.template_level_id +" order=>"+branding.order);
			
			// Children are rebuilt on every call, so they never carry over from a previous run. A
			// child is any branding whose non-empty parent equals this _id; level 62 is left out.
			branding.children = new List<ElsatorBranding>();
			foreach (ElsatorBranding cb in brandings.Where(b=> b.parent != string.Empty && b.parent==branding._id))
			{
				//omit colors
				if (cb.branding_level_id == 62)
				{
					continue;
				}

				branding.children.Add(cb);
				Debug.Log("  - " + branding.children.Count + " : " + cb.contents_path);
			}
		}
	}


	/// <summary>
	/// Post initialize brandings.
	/// </summary>
	private void post_initialize_brandings()
	{
		Debug.Log ("branding ");


		//store brandings
		before_brandings.Clear();

		//order by level order
		int template_branding_id_home = 15;
		int template_branding_id_additional = 50;
		// Home brandings are processed before additional ones, each group sorted by ascending
		// order, with removed entries skipped; this order decides the order of before_brandings.
		foreach( ElsatorBranding item in brandings.Where(b => (b.branding_level_id == template_branding_id_home) && !b.removed).OrderBy (bb => bb.order) )
		{
			add_template_branding(item);
		}
		foreach( ElsatorBranding item in brandings.Where(b => (b.branding_level_id == template_branding_id_additional) && !b.removed).OrderBy (bb => bb.order) )
		{
			add_template_branding(item);
		}

		//exit
		Debug.Log("before branding "+before_brandings.Count);




		//
		Core.get_instance ().display_circle_by_default = ElsatorBranding.get_bool(106, true);
		// Copies branding settings into Core; 106 defaults to true when absent, and 107 and 176
		// use the getters' own defaults.
		Core.get_instance ().display_circle_center = ElsatorBranding.get_bool (107);
		Core.get_instance ().stereo_distance = ElsatorBranding.get_float(176);

		// Each of levels 122 to 125 gets a placeholder branding when no branding exists for it.
		// Its image file uses the level's tag as hash and is not streamed.
		add_default_branding_if_missing (122);
		add_default_branding_if_missing (123);
		add_default_branding_if_missing (124);
		add_default_branding_if_missing (125);



	}


	/// <summary>
	/// Adds through the singleton's brandings list, which is this instance's list.
	/// </summary>
	void add_default_branding_if_missing(int branding_level_id){
		if (ElsatorBranding.get (branding_level_id) == null) {
			ElsatorBrandingLevel level = ElsatorBrandingLevel.get (branding_level_id);
			ElsatorFile file = new ElsatorFile ();
			file.hash = level.tag;
			file.streaming = false;
			file.element = "image";

			ElsatorBranding branding = new ElsatorBranding ();
			branding.branding_level_id = branding_level_id;
			branding.file = file;
			DataManager.get_instance().brandings.Add (branding);
		}
	}


	/// <summary>
	/// Pres the preload_files.
	/// </summary>
	private void post_preload_files(){
		//lazy... preload just the first video
		ElsatorMedia media = medias.FirstOrDefault ();
		// Only the first media in medias is preloaded, and only when the list is not empty.
		if(media != null){
			media.file.preload ();
		}
	}


	/// <summary>
	/// Shoulds the before load.
	/// </summary>
	/// <returns><c>true</c>, if before load was shoulded, <c>false</c> otherwise.</returns>
	public bool dialog_required(){
		// No prompt on Gear VR or when allow_career_network is set; otherwise the merged download
		// request decides.
		if (Core.get_instance ().is_gearvr ()) {
			return false;
		}
		if (Core.get_instance().cache_file_manager.allow_career_network) {
			return false;
		}
		return download_required().required;
	}


	public CacheFileRequest download_required(){
		// One request merges the requirements of every folder and every branding.
		CacheFileRequest request_result = new CacheFileRequest ();
		foreach (ElsatorFolder folder in folders) {
			request_result.merge (folder.download_required ());
		}
		foreach (ElsatorBranding branding in brandings) {
			request_result.merge (branding.download_required ());
		}


		// Both callbacks raise on_home, so accepting or cancelling the download both lead home.
		request_result.next_callback = () => {
			EventManager.get_instance().execute("on_home", null);
		};
		request_result.cancel_callback = () =>{
			EventManager.get_instance().execute("on_home", null);
		};

		return request_result;
	}


	private void post_files(){
		// Files are ensured only for dynamic apps that are not offline.
		if (Core.get_instance().is_dynamic()) {
			if (!Core.get_instance ().is_offline ()) {
				Debug.Log ("post_files this app is dynamic");
				ensure_files ();
			}
		}
	}


	public void ensure_files(){
		Debug.Log ("ensure_files");
		// Calls ensure_existence on every file, including those not linked to any media.
		foreach (ElsatorFile file in files) {
			file.ensure_existence();
		}
	}


	public void init(){
		init_levels();
	}


	protected static DataManager instance = null;
	/// <summary>
	/// The private constructor means the only way to get an instance is through get_instance, which
	/// creates it on first call and returns the same object afterwards.
	/// </summary>
	private DataManager() {}
	public static DataManager get_instance()
	{
		if (instance == null)
			instance = new DataManager ();
		return instance;
	}


	/// <summary>
	/// Init elsator levels.
	/// </summary>
	public void init_levels()
	{
		addon_levels = JsonFill.create_from_resource< List<ElsatorAddonLevel> >("Levels/ElsatorAddonLevel");
		aws_levels = JsonFill.create_from_resource< List<ElsatorAwsLevel> >("Levels/ElsatorAwsLevel");
		branding_levels = JsonFill.create_from_resource< List<ElsatorBrandingLevel> >("Levels/ElsatorBrandingLevel");
		category_levels = JsonFill.create_from_resource< List<ElsatorCategoryLevel> >("Levels/ElsatorCategoryLevel");
		color_levels = JsonFill.create_from_resource< List<ElsatorColorLevel> >("Levels/ElsatorColorLevel");
		dialog_levels = JsonFill.create_from_resource< List<ElsatorDialogLevel> >("Levels/ElsatorDialogLevel");
		error_levels = JsonFill.create_from_resource< List<ElsatorErrorLevel> >("Levels/ElsatorErrorLevel");
		feature_levels = JsonFill.create_from_resource< List<ElsatorFeatureLevel> >("Levels/ElsatorFeatureLevel");
		font_levels = JsonFill.create_from_resource< List<ElsatorFontLevel> >("Levels/ElsatorFontLevel");
		font_size_levels = JsonFill.create_from_resource< List<ElsatorFontSizeLevel> >("Levels/ElsatorFontSizeLevel");
		grade_levels = JsonFill.create_from_resource< List<ElsatorGradeLevel> >("Levels/ElsatorGradeLevel");
		incident_levels = JsonFill.create_from_resource< List<ElsatorIncidentLevel> >("Levels/ElsatorIncidentLevel");
		link_levels = JsonFill.create_from_resource< List<ElsatorLinkLevel> >("Levels/ElsatorLinkLevel");
		location_levels = JsonFill.create_from_resource< List<ElsatorLocationLevel> >("Levels/ElsatorLocationLevel");
		platform_levels = JsonFill.create_from_resource< List<ElsatorPlatformLevel> >("Levels/ElsatorPlatformLevel");
		resource_levels = JsonFill.create_from_resource< List<ElsatorResourceLevel> >("Levels/ElsatorResourceLevel");
		scene_levels = JsonFill.create_from_resource< List<ElsatorSceneLevel> >("Levels/ElsatorSceneLevel");
		setting_levels = JsonFill.create_from_resource< List<ElsatorSettingLevel> >("Levels/ElsatorSettingLevel");
		sidebar_levels = JsonFill.create_from_resource< List<ElsatorSidebarLevel> >("Levels/ElsatorSidebarLevel");
		template_levels = JsonFill.create_from_resource< List<ElsatorTemplateLevel> >("Levels/ElsatorTemplateLevel");
		tutorial_levels = JsonFill.create_from_resource< List<ElsatorTutorialLevel> >("Levels/ElsatorTutorialLevel");
	}
}
