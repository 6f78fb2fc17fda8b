
/*
 * Video file browser. It restores the last path, lists a ".." row, then video files, then folders,
 * each as a row stacked downward, and fills the active category's movies with the files. A tapped
 * row raises on_path_changed if its path is one of the listed files; otherwise the finder moves
 * into that name, the path is saved on Core and the list is rebuilt.
 */
using System;
using System.IO;

using UnityEngine;
using UnityEngine.UI;


public class elsator_finder : elsator_base
{
	public GameObject contents_parent;

	private GameObject on_file_object_original;
	private Text current_path_text = null;
	private GameObject onPostExecute;

	private VideoThumbnailRawImage video_thumbnail_manager;

	private float height;
	/// <summary>
	/// Vertical spacing between rows.
	/// </summary>
	private float offset = 80.0f;

	public override void on_awake()
	{
		base.on_awake();

		EventManager.get_instance().add_callback("on_file_object", on_file_object);

		// The row prefab is loaded in awake so on_start can build rows.
		on_file_object_original = Resources.Load("Prefabs/list/list_items/on_file_object") as GameObject;
	}

	public override void on_start()
	{
		// Restores the saved path before the finder and list are built.
		file_finder.current_path = Core.get_instance().current_finder_path;

		current_path_text = GameObject.Find("current_path_text").GetComponent<Text>();
		update_path_text();

		init();
	}

	private void init()
	{
		onPostExecute = new GameObject("onPostExecute");
		video_thumbnail_manager = onPostExecute.AddComponent<VideoThumbnailRawImage>();

		Core.get_instance().active_file_finder = new file_finder("avi,mp4,3gp,ts,webm,mkv,flv,f4v");
		update_list();
	}

	private void on_file_object(object data)
	{
		GameObject file_object = data as GameObject;
		// The handler receives the tapped row object; its label holds the entry name.
		Transform textObj = file_object.transform.Find("Text");
		Transform thumbnail_ = file_object.transform.Find("RawImage");

		string name = textObj.gameObject.GetComponent<Text>().text;
		string full_path = Core.get_instance().active_file_finder.get_full_path(name);
		// A video is one of the files the finder listed, so a folder whose name holds ".ts" is
		// opened as a folder.
		if (Core.get_instance().active_file_finder.files.Contains(full_path)) {
			play(full_path);
		}
		else {
			Core.get_instance().active_file_finder.find(name, true);
			Core.get_instance().current_finder_path = file_finder.current_path;
			Core.get_instance().save_storable();
			update_list();
		}
		update_path_text();
	}

	private void play(string path)
	{
		EventManager.get_instance().execute("on_path_changed", path);
	}

	private void update_list()
	{
		// The movie list is rebuilt in step with the rows, one entry per listed file.
		Core.get_instance().active_category.movies.Clear();

		height = 0;
		clear_files_and_directories();
		add_file_or_directory("..");
		foreach(string file in Core.get_instance().active_file_finder.files)
		{
			add_file_or_directory(Path.GetFileName(file));
			Core.get_instance().active_category.movies.Add(new ElsatorMovie(file));
		}
		foreach(string directory in Core.get_instance().active_file_finder.directories)
		{
			add_file_or_directory(Path.GetFileName(directory));
		}

		update_contents_height();
	}

	private void clear_files_and_directories()
	{
		foreach(Transform item in contents_parent.transform)
		{
			Destroy(item.gameObject);
		}
	}

	private void add_file_or_directory(string path)
	{
		// height grows before placing, so rows sit at −80, −160 and so on.
		height += offset;
		GameObject file_object = Instantiate(on_file_object_original);
		file_object.name = "on_file_object";
		file_object.transform.SetParent(contents_parent.transform);
		file_object.transform.localPosition = new Vector3(0.0f, -height, 0.0f);
		file_object.transform.localScale = Vector3.one;

		Transform textObj = file_object.transform.Find("Text");
		textObj.gameObject.GetComponent<Text>().text = path;

		// Only file rows get a thumbnail: a play icon is set first, then a thumbnail load is
		// requested for the full path.
		if (Core.get_instance().active_file_finder.files.Contains(Core.get_instance().active_file_finder.get_full_path(path))) {
			GameObject thumbnail_obj = file_object.transform.Find("RawImage").gameObject;
			RawImage thumbnail = thumbnail_obj.GetComponent<RawImage>();
			thumbnail.texture = Resources.Load("Textures/filtered/android_icons/ic_action_play_over_video") as Texture2D;
			video_thumbnail_manager.load_thumbnail(
				Core.get_instance().active_file_finder.get_full_path(path),
				thumbnail_obj,
				null
			);
		}
	}

	private void update_contents_height()
	{
		RectTransform trans = contents_parent.GetComponent<RectTransform>();
		// One spare row of space: three rows give height 240 and a 320-tall, 500-wide content
		// area.
		trans.sizeDelta = new Vector2(500.0f, height + offset);
	}

	private void update_path_text()
	{
		if (current_path_text != null)
		{
			current_path_text.text = file_finder.current_path;
		}
	}
}
