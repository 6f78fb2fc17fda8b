/*
 * Drives the viewer from its home list into the cinema scene through to_cinema, then checks the
 * result through scene object names, the active media player and the requests the test server
 * received. The tests cover questions posted to /answer, the video-control canvas outside and
 * inside VR, incident reports for a video that fails to open or shows no picture, and local
 * playback of the big video from an extracted or configured copy. The two local-video tests each
 * build a throwaway run folder under the temp path, so every run starts with no copy on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Newtonsoft.Json.Linq;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Questions, video controls, incident reports and extraction in the cinema (issue 7).</summary>
public class CinemaCanvasTests
{
	/// <summary>
	/// Folder numbers handed to Viewer.open_folder: lobby is used for the questions, clip for
	/// playback and its controls, big for the missing, extracted or configured video.
	/// </summary>
	const int lobby = 1, clip = 2, big = 3;

	/// <summary>From the start through the home list's folder item (its first media) into the cinema; at_start runs at
	/// the home list, dialog false on a run folder that accepted the network before.</summary>
	static void to_cinema(int folder, Action<Core> configure = null, string run_folder = null, Action at_start = null, bool dialog = true)
	{
		Viewer.home(configure, run_folder, dialog: dialog);
		// at_start runs after the home list is reached and before the folder opens, so any change
		// it makes to branding or data is already in place when the cinema builds its media.
		at_start?.Invoke();
		Viewer.open_folder(folder);
		// One engine step after opening lets the cinema scene start before the caller asserts.
		EngineHost.step();
	}

	/// <summary>
	/// Yields null when no Text of that name exists, so a missing label reads as null rather than
	/// throwing.
	/// </summary>
	static string text(string name) => Viewer.find<Text>(name)?.text;
	static bool active(string name) => GameObject.Find(name) != null;
	/// <summary>
	/// Read afresh on each access, so after a second to_cinema it returns the newly active cinema's
	/// player.
	/// </summary>
	static MediaPlayer player => elsator_cinema.active.active_media_player;
	static JObject body(ServerRequest r) => JObject.Parse(r.body);

	[Fact]
	public void questions_of_the_media_are_asked_in_order_and_each_answer_is_posted_once()
	{
		to_cinema(lobby);
		Assert.Equal("Have you visited before?", text("question_text"));
		Assert.Equal(new[] { "Yes", "No" }, new[] { text("on_choice_0/Text"), text("on_choice_1/Text") });
		// The first question has two choices, so no third choice object is found.
		Assert.False(active("on_choice_2"));

		Viewer.press("on_choice_1");
		Assert.Equal("How did you hear of us?", text("question_text"));
		// The second question shows a third choice object whose label is empty.
		Assert.Equal("", text("on_choice_2/Text"));
		// A choice with no text (past the question's choices) is answered with an empty text.
		Viewer.press("on_choice_2");
		// A few frames let the question canvas close and clear ElsatorQuestion.active_question
		// after the last answer.
		Viewer.frames(5);
		Assert.False(active("canvas_question(Clone)"));
		Assert.Null(ElsatorQuestion.active_question);

		// Answers are posted asynchronously, so the test waits for two of them.
		Assert.True(Viewer.until(() => Viewer.received("/answer").Count >= 2));
		// Extra frames pass before reading, so a duplicate post would also arrive and fail the
		// exact count of two.
		Viewer.frames(10);
		var answers = Viewer.received("/answer").Select(body).ToList();
		Assert.Equal(2, answers.Count);
		// The question hashes in arrival order prove the questions were answered in the order they
		// were asked.
		Assert.Equal(new[] { "question_begin", "question_source" }, answers.Select(a => (string)a["question_hash"]));
		Assert.Equal(new[] { "choice_1", "choice_2" }, answers.Select(a => (string)a["choice_key"]));
		Assert.Equal(new[] { "No", "" }, answers.Select(a => (string)a["choice_text"]));
		Assert.Equal("Have you visited before?", (string)answers[0]["question_text"]);
		foreach (var a in answers)
		{
			Assert.Equal("begin", (string)a["timing"]);
			Assert.Equal("sample_package", (string)a["package_hash"]);
			Assert.StartsWith("sample_package_", (string)a["viewing_id"]);
			Assert.NotNull(a["enduser_id"]);
		}
		// Both answers share one viewing_id, which ties them to the same viewing.
		Assert.Equal((string)answers[0]["viewing_id"], (string)answers[1]["viewing_id"]);
	}

	[Fact]
	public void outside_vr_the_video_controls_pause_seek_to_each_button_percentage_and_play()
	{
		// The android platform puts the viewer outside VR, where the control canvas is present
		// once the video plays, unlike the VR test below.
		to_cinema(clip, core => core.platform = "android");
		Assert.True(Viewer.until(() => player?.Control?.IsPlaying() == true));
		Viewer.frames(1);
		Assert.True(active("canvas_video_control(Clone)"));
		Viewer.press("on_video_pause");
		// One frame lets the pause button swap for the play button.
		Viewer.frames(1);
		Assert.True(player.Control.IsPaused());
		Assert.True(active("on_video_play"));
		Assert.False(active("on_video_pause"));

		float duration = player.Info.GetDurationMs();
		Slider slider = Viewer.find<Slider>("video_slider");
		// Fifteen buttons, each named by the percentage it starts at.
		foreach (int percent in new[] { 0, 6, 13, 20, 26, 33, 40, 46, 53, 60, 66, 73, 80, 86, 93 })
		{
			// Each seek is checked immediately: for example, on_video_seek_20 on a 3000 ms video
			// expects 600 ms within 1 ms and a slider value of 0.2 within three decimals.
			Viewer.press("on_video_seek_" + percent);
			Assert.Equal(percent / 100f * duration, player.Control.GetCurrentTimeMs(), 1f);
			Assert.Equal(percent / 100f, slider.value, 3);
		}
		// The buttons stop at 93, so there is no button for 100.
		Assert.False(active("on_video_seek_100"));

		// Seeking back to 0 means the slider can pass 0.05 only through playback resumed by
		// on_video_play, with up to 3000 ms allowed.
		Viewer.press("on_video_seek_0");
		Viewer.press("on_video_play");
		Assert.True(Viewer.until(() => slider.value > 0.05f, 3000));
		Assert.True(active("on_video_pause"));
		Assert.False(active("on_video_play"));
	}

	[Fact]
	public void in_vr_a_press_on_nothing_toggles_the_video_controls()
	{
		to_cinema(clip);
		Assert.True(Viewer.until(() => player?.Control?.IsPlaying() == true));
		// In VR the control canvas stays hidden while the video plays until the user presses.
		Assert.False(active("canvas_video_control(Clone)"));
		// A click that hits no UI shows the canvas under canvas_video_control_parent; two frames
		// give it time to appear.
		EngineHost.click();
		Viewer.frames(2);
		Assert.True(active("canvas_video_control_parent/canvas_video_control(Clone)"));
		EngineHost.click();
		Viewer.frames(2);
		Assert.False(active("canvas_video_control(Clone)"));
	}

	/// <summary>The sample's big video is only in the app package; a dynamic app streams it, from where it is missing.</summary>
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void a_video_that_fails_to_open_is_reported_and_shown_unless_demo_notices_are_disabled(bool disable_demo)
	{
		// disableDemo is set at the home list, before the cinema opens the big video; the theory
		// covers both a shown notice and a suppressed one.
		to_cinema(big, at_start: () => ElsatorBranding.get(ElsatorFeature.disableDemo).enable = disable_demo);
		Assert.True(Viewer.until(() => Viewer.received("/api/platform/incident_report").Count > 0));
		// Extra frames let a second report arrive, so Assert.Single catches any duplicate.
		Viewer.frames(5);
		var reports = Viewer.received("/api/platform/incident_report");
		Assert.Single(reports);
		JObject i = body(reports[0]);
		Assert.Equal("video_loading_error", (string)i["incident_type"]);
		Assert.Equal("LoadFailed", (string)i["error_message"]);
		// The report names the user, project, task, platform and package, and flags the app as
		// dynamic.
		Assert.Equal(("sample_user", "sample", "sample_task", "cardboard", "sample_package", true),
			((string)i["user"], (string)i["project"], (string)i["task"], (string)i["platform"], (string)i["package_hash"], (bool)i["is_dynamic"]));
		// The file fields hold the full contents URL, online true and download false, and name
		// video as the failing element.
		Assert.Equal(("file_big", Viewer.base_url + "/content/videos/Sm4mPle0XyB1gVideo09_big.mp4", true, false, "video"),
			((string)i["file"], (string)i["contents_path"], (bool)i["online"], (bool)i["download"], (string)i["element"]));
		// Width, height, duration and size are checked against the exact values the report must
		// carry for file_big.
		Assert.Equal((64, 32, 3000, 1500000000), ((int)i["width"], (int)i["height"], (int)i["duration"], (int)i["size"]));
		// The device fields must match Unity's SystemInfo for the running machine.
		Assert.Equal((SystemInfo.deviceModel, SystemInfo.operatingSystem, SystemInfo.processorCount, SystemInfo.systemMemorySize, SystemInfo.graphicsDeviceName),
			((string)i["device_model"], (string)i["operating_system"], (int)i["processor_count"], (int)i["system_memory_size"], (string)i["graphics_device_name"]));

		// The incident canvas appears only when demo notices are not disabled; the disabled case
		// ends here.
		Assert.Equal(!disable_demo, active("canvas_incident(Clone)"));
		if (disable_demo) return;
		// The notice text begins with the incident type.
		Assert.StartsWith("video_loading_error is occured.", text("incident_text"));
		Viewer.press("on_incident_ok");
		Assert.False(active("canvas_incident(Clone)"));
	}

	[Fact]
	public void a_video_playing_without_a_first_frame_for_4_5_s_is_reported_once_without_notifying()
	{
		to_cinema(clip);
		// Waiting for a first frame first proves the clip normally renders, so the reset below is
		// the only cause of the blackout.
		Assert.True(Viewer.until(() => ElsatorMedia.active_media.video_first_frame_ready));
		// The player keeps playing (with its sound) but no picture has come.
		ElsatorMedia.active_media.video_first_frame_ready = false;
		// The test name puts the threshold at 4.5 s; waiting up to 8000 ms leaves margin before
		// failing.
		Assert.True(Viewer.until(() => Viewer.received("/api/platform/incident_report").Count > 0, 8000));
		// Fifteen more frames let a repeated report arrive, so Assert.Single proves the report is
		// sent only once.
		Viewer.frames(15);
		var reports = Viewer.received("/api/platform/incident_report");
		Assert.Single(reports);
		Assert.Equal("video_playing_blackout_but_audible_error", (string)body(reports[0])["incident_type"]);
		Assert.Equal("file_clip", (string)body(reports[0])["file"]);
		// This incident type raises no notice canvas, unlike the load failure.
		Assert.False(active("canvas_incident(Clone)"));
	}

	/// <summary>A packaged (not dynamic) app keeps the big video in its package: a zip at the streaming-assets path.</summary>
	[Fact]
	public void a_big_local_video_is_extracted_once_with_progress_and_played_from_the_copy()
	{
		// A GUID-named folder keeps each run's streaming and persistent files apart.
		string run = Path.Combine(Path.GetTempPath(), "viewer-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(run);
		byte[] video = File.ReadAllBytes(Path.Combine(Viewer.data_folder, "content/videos/Sm4mPle0XyCl1pVideo3_clip.mp4"));
		// The "streaming" file is a zip holding the video under assets/.
		using (ZipArchive apk = ZipFile.Open(Path.Combine(run, "streaming"), ZipArchiveMode.Create))
		using (Stream entry = apk.CreateEntry("assets/B1gVideo09.mp4").Open())
		{
			entry.Write(video);
			// The entry is the clip's bytes followed by 64 << 20 zero bytes, so the expected copy
			// length is video.Length + (64L << 20).
			entry.Write(new byte[64 << 20]);
		}
		// Setting dynamic to false makes the app packaged, so the big video is read from the zip
		// rather than streamed.
		Action<Core> packaged = core => core.dynamic = false;
		string copy = Path.Combine(run, "persistent", "B1gVideo09.mp4");
		try
		{
			to_cinema(big, packaged, run);
			var seen = new List<string>();
			// Each poll records the progress text while the progress canvas exists; the wait ends
			// once extraction is complete and the canvas is gone.
			Assert.True(Viewer.until(() =>
			{
				if (active("canvas_progress(Clone)")) seen.Add(text("progress_text"));
				return VideoManager.get_instance().extract_zip_completed && !active("canvas_progress(Clone)");
			}));
			Assert.Contains(seen, t => t.StartsWith("Optimizing ... ") && t.EndsWith("%"));
			// The copy's full length proves the whole entry, padding included, was extracted.
			Assert.Equal(video.Length + (64L << 20), new FileInfo(copy).Length);
			Assert.True(Viewer.until(() => ElsatorMedia.active_media.video_first_frame_ready));
			Assert.Equal("file://" + copy, player.m_VideoPath);
			// Exactly one MediaPlayer proves no extra player was left behind by the extraction.
			Assert.Single(UnityEngine.Object.FindObjectsOfType<MediaPlayer>());
			Assert.Empty(Viewer.received("/api/platform/incident_report"));

			// Once copied, the next start plays the copy without extracting again.
			to_cinema(big, packaged, run, dialog: false);
			Assert.True(Viewer.until(() => ElsatorMedia.active_media.video_first_frame_ready));
			// On the second start neither the started flag nor the progress canvas may appear.
			Assert.False(VideoManager.get_instance().extract_zip_started || active("canvas_progress(Clone)"));
			Assert.Equal("file://" + copy, player.m_VideoPath);
		}
		finally { Directory.Delete(run, true); }
	}

	/// <summary>A local video too small to extract plays from the folder that the external storage's config.txt (CRLF) names,
	/// not looping when its transition is stop.</summary>
	[Fact]
	public void a_small_local_video_plays_from_the_configured_folder_and_stops_at_its_end()
	{
		string run = Path.Combine(Path.GetTempPath(), "viewer-tests", Guid.NewGuid().ToString("N")), tours = Path.Combine(run, "tours");
		Directory.CreateDirectory(Path.Combine(run, "sdcard", "sample"));
		Directory.CreateDirectory(tours);
		File.Copy(Path.Combine(Viewer.data_folder, "content/videos/Sm4mPle0XyCl1pVideo3_clip.mp4"), Path.Combine(tours, "B1gVideo09.mp4"));
		// config.txt under sdcard/sample names the tours folder with a CRLF ending, so the folder
		// is found only if the line ending is dropped.
		File.WriteAllText(Path.Combine(run, "sdcard", "sample", "config.txt"), tours + "\r\n");
		// at_start sets file_big's size to 244, small enough that it is not extracted, and sets
		// media_big's transition to stop before the cinema opens it.
		to_cinema(big, core => core.dynamic = false, run, () => {
			DataManager.get_instance().files.First(f => f._id == "file_big").size = 244;
			DataManager.get_instance().medias.First(m => m._id == "media_big").transition = "stop";
		});
		Assert.True(Viewer.until(() => ElsatorMedia.active_media.video_first_frame_ready));
		Assert.Equal("file://" + Path.Combine(tours, "B1gVideo09.mp4"), player.m_VideoPath);
		// A stop transition leaves the manual loop flag off.
		Assert.False(player.m_Loop_Manual);
	}
}
