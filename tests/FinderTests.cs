/*
 * Checks the file finder on a fake device whose sdcard holds copies of the sample clip, using both
 * the finder scene and file_finder directly. The scene lists a parent entry, videos and folders,
 * loads thumbnails, remembers the folder across starts and plays a chosen video. The static
 * current_path and default_path are set before each finder is built, and the constructor corrects
 * a missing folder and filters files by their endings.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class FinderTests
{
	/// <summary>
	/// Every device file is a copy of this clip, so video entries can get real thumbnails.
	/// </summary>
	static readonly string clip = Path.Combine(Viewer.data_folder, "content/videos/Sm4mPle0XyCl1pVideo3_clip.mp4");

	/// <summary>A run folder whose external storage holds a video, another file, a folder and a dot folder, and the files named.</summary>
	static string device(params string[] more)
	{
		string run = Path.Combine(Path.GetTempPath(), "viewer-tests", System.Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(run, "sdcard/Tours"));
		Directory.CreateDirectory(Path.Combine(run, "sdcard/.thumbnails"));
		foreach (string name in new[] { "beach.mp4", "notes.txt", "Tours/garden.mp4" }.Concat(more))
			File.Copy(clip, Path.Combine(run, "sdcard", name));
		return run;
	}

	static void open_finder(string run)
	{
		Viewer.start(run_folder: run);
		Assert.True(Viewer.in_scene("elsator_next_dialog"));
		SceneManager.LoadScene("elsator_finder");
		Assert.True(Viewer.in_scene("elsator_finder"));
	}

	static List<Transform> rows() => GameObject.Find("contents").transform.Cast<Transform>().ToList();
	static string label(Transform row) => row.Find("Text").GetComponent<Text>().text;
	static List<string> labels() => rows().Select(label).ToList();
	/// <summary>
	/// Row buttons are numbered from 1 in list order, so a label's index plus one names its button;
	/// ".." at index 0 is #1.
	/// </summary>
	static void open(string name) => Viewer.press("on_file_object#" + (labels().IndexOf(name) + 1));

	[Fact]
	public void finder_lists_videos_and_folders_enters_and_leaves_folders_and_plays_a_video()
	{
		string run = device(), sdcard = Path.Combine(run, "sdcard");
		open_finder(run);
		// notes.txt is filtered out and .thumbnails stays hidden, while ".." is listed first.
		Assert.Equal(new[] { "..", "beach.mp4", "Tours" }, labels());
		RawImage icon = rows().First(r => label(r) == "beach.mp4").Find("RawImage").GetComponent<RawImage>();
		Assert.Equal("ic_action_play_over_video", icon.texture.name);
		// The play icon is only a placeholder until a thumbnail named after the file replaces it.
		Assert.True(Viewer.until(() => icon.texture?.name == "beach"), "no thumbnail");

		open("Tours");
		Assert.Equal(new[] { "..", "garden.mp4" }, labels());
		Assert.Equal(Path.Combine(sdcard, "Tours"), Viewer.find<Text>("current_path_text").text);

		// A new start reopens the saved folder.
		open_finder(run);
		// The folder entered last is saved, so a new start opens Tours again.
		Assert.Equal(new[] { "..", "garden.mp4" }, labels());
		open("..");
		Assert.Contains("Tours", labels());

		open("beach.mp4");
		// Choosing a video sets the active media's external path to its file URL and moves on to
		// the next scene.
		Assert.Equal("file://" + Path.Combine(sdcard, "beach.mp4"), ElsatorMedia.active_media.external_path);
		Assert.True(Viewer.in_scene("elsator_next_simple"));
		Viewer.press("on_next");
		Assert.True(Viewer.in_scene("cinema_1"));
	}

	[Fact]
	public void filter_keeps_the_listed_endings_whatever_their_case_and_dot_folders_stay_hidden()
	{
		string run = device("CITY.MKV", "clip.ts", "old.mp4.bak"), sdcard = Path.Combine(run, "sdcard");
		Viewer.start(run_folder: run, offline: true);
		file_finder.current_path = sdcard;
		// Endings match whatever their case, so CITY.MKV is kept while old.mp4.bak, ending in
		// .bak, is dropped.
		file_finder videos = new file_finder("avi,mp4,3gp,ts,webm,mkv,flv,f4v");
		// Sorting ordinally makes the check independent of listing order.
		Assert.Equal(new[] { "CITY.MKV", "beach.mp4", "clip.ts" }, videos.files.Select(Path.GetFileName).OrderBy(n => n, System.StringComparer.Ordinal));
		Assert.Equal(new[] { Path.Combine(sdcard, "Tours") }, videos.directories);
		// With no filter, all five root files are listed, and garden.mp4 inside Tours is not.
		Assert.Equal(5, new file_finder().files.Count);
	}

	/// <summary>A missing folder falls back to default_path, then to the device's external storage.</summary>
	[Theory]
	[InlineData("", false, "sdcard")]
	[InlineData("", true, "default")]
	[InlineData("sdcard/gone", true, "default")]
	[InlineData("sdcard/Tours", true, "sdcard/Tours")]
	public void a_missing_folder_falls_back_to_the_default_then_the_external_storage(string start, bool default_exists, string expected)
	{
		string run = device();
		Viewer.start(run_folder: run, offline: true);
		file_finder.default_path = Path.Combine(run, "default");
		if (default_exists) Directory.CreateDirectory(file_finder.default_path);
		// An empty start leaves current_path empty; otherwise it is taken relative to the run
		// folder.
		file_finder.current_path = start == "" ? "" : Path.Combine(run, start);
		new file_finder("mp4");
		// Traced cases: an empty start with no default goes to sdcard, with a default goes to
		// default, missing sdcard/gone goes to default, and existing sdcard/Tours is kept.
		Assert.Equal(Path.Combine(run, expected), file_finder.current_path);
	}

	[Fact]
	public void going_up_from_the_root_keeps_the_root()
	{
		Viewer.start(offline: true);
		file_finder.current_path = "/";
		file_finder finder = new file_finder("mp4");
		// Going up from "/" leaves current_path at "/".
		finder.find("..");
		Assert.Equal("/", file_finder.current_path);
	}
}
