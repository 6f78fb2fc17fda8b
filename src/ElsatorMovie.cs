using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A video file on the device (the finder's list), played in the viewer as an external streaming
/// media.
/// </summary>
public class ElsatorMovie
{
	public string path = string.Empty;

	public ElsatorMovie()
	{
	}

	public ElsatorMovie(string path)
	{
		this.path = path;
	}

	/// <summary>
	/// A gaze button in the category grid, labelled with the file name, that plays the file.
	/// </summary>
	public GameObject create(GameObject parent, float angle, float altitude)
	{
		GameObject button = FocusButtonUtil.create_focus_button(
			ElsatorSceneLevel.get_spherical_position(angle, altitude, 500.0f),
			(target) => {
				play(path);
			},
			2.5f,
			90,
			"Prefabs/FocusButtonElsatorButton",
			false,
			null,
			null,
			null,
			null,
			true,
			false);
		button.name = Path.GetFileName(path);
		button.transform.SetParent(parent.transform);
		button.transform.Find("GameObject/Plane").GetComponent<Renderer>().material.mainTexture = Resources.Load("Textures/nofilter/icons/icon_video") as Texture2D;
		button.GetComponentInChildren<Text>().text = Path.GetFileName(path);

		if (Core.get_instance().focus_behaviour != null)
		{
			button.GetComponent<FocusButtonDependOnOtherBehaviour>().focus_behaviour = Core.get_instance().focus_behaviour;
		}
		button.GetComponentInChildren<Button>().gameObject.SetInstance<ElsatorMovie>(this, false);
		return button;
	}

	public void on_focus_button_pressed(GameObject go)
	{
		play(path);
	}

	/// <summary>
	/// Handler of "on_path_changed", fired by elsator_finder with the chosen file's full path.
	/// </summary>
	public static void on_path_changed(object data)
	{
		play(data as string);
	}

	/// <summary>
	/// Starts a media made for the file: a video streamed from the "external" rendition, which is
	/// the file's own URL, never downloaded.
	/// </summary>
	private static void play(string path)
	{
		string name = Path.GetFileName(path);

		ElsatorFile file = new ElsatorFile();
		file.name = name;
		file.safe_name = name;
		file.element = "video";
		file.extension = Path.GetExtension(path);
		file.contents_path = path;
		file.streaming = true;
		file.download = false;

		ElsatorMedia media = new ElsatorMedia();
		media.element = "video";
		media.label = name;
		media.file = file;
		media.streaming = true;
		media.contents_path = path;
		media.resolution_video = "external";
		media.external_path = "file://" + path;

		ElsatorMedia.start(media);
	}
}
