/*
 * Covers the download side of the viewer: the network and size dialogs, the download scene and
 * marker panels, cache file naming, CacheFileRequest merging, CacheFileManager start and cancel,
 * and the purchase dialog. Server.slow_path slows one content path so a transfer can be caught
 * partway, and each test clears it in finally. cached_run records one session that accepted the
 * network and downloaded the lobby, then hands each test its own copy of that run folder. Request
 * counts come from Server.requests and Viewer.received.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DownloadTests
{
	const string chime = "/content/audios/Sm4mPle0XyCh1meAudio_chime.wav", photo = "/content/images/Sm4mPle0XyPh0t0Imag9_photo.png";
	/// <summary>
	/// Run folder of the first cached_run call; it is static, so it is reused for every later copy
	/// in the process.
	/// </summary>
	static string cached;

	/// <summary>
	/// Path that a cache file name takes in the current core's temporary cache folder.
	/// </summary>
	static string cache(string name) => Path.Combine(Core.get_instance().temporary_cache_path, name);

	static string text(string name) => GameObject.Find(name).GetComponent<Text>().text;

	/// <summary>
	/// Counts requests whose path starts with /content/, holding Server.sync while reading the
	/// list.
	/// </summary>
	static int content_requests() { lock (Server.sync) return Server.requests.Count(r => r.path.StartsWith("/content/")); }

	/// <summary>A copy of a run folder where an earlier session accepted the network and downloaded the lobby.</summary>
	static string cached_run()
	{
		// The first call pays for the real session: from home, the folder item downloads the lobby
		// and reaches elsator_next_simple.
		if (cached == null)
		{
			string run = Viewer.home();
			Viewer.press("on_folder_item");
			Assert.True(Viewer.in_scene("elsator_next_simple"));
			cached = run;
		}
		string copy = cached + "-" + Guid.NewGuid().ToString("N");
		foreach (string f in Directory.GetFiles(cached, "*", SearchOption.AllDirectories))
		{
			// Each file keeps its path relative to the cached folder, and its parent directories
			// are created first because File.Copy needs them.
			Directory.CreateDirectory(Path.GetDirectoryName(copy + f.Substring(cached.Length)));
			File.Copy(f, copy + f.Substring(cached.Length));
		}
		return copy;
	}

	/// <summary>A new session on a cached run folder, in the lobby's viewer with its markers built.</summary>
	static void in_lobby()
	{
		// dialog is false because the copied folder already accepted the network.
		Viewer.home(run_folder: cached_run(), dialog: false);
		Viewer.open_folder();
		// Waiting for the Clip marker proves the lobby's markers are built.
		Assert.True(Viewer.until(() => Viewer.marker("Clip") != null));
	}

	[Fact]
	public void media_asks_for_the_network_downloads_with_progress_and_opens_from_the_cache()
	{
		Viewer.start();
		Assert.True(Viewer.in_scene("elsator_next_dialog"));
		Viewer.press("on_network_off");
		Assert.True(Viewer.in_scene("elsator_home_list"));
		Viewer.press("on_folder_item");
		Assert.True(Viewer.in_scene("elsator_next_dialog"));
		// Declining the first dialog still leads to the home list, and opening the folder then
		// asks with the tour's size.
		Assert.Equal("This tour needs 0.0 MB. Download now?", text("dialog_text"));
		Viewer.press("on_network_off");
		Assert.True(Viewer.in_scene("elsator_home_list"));
		// Declining both dialogs must leave no /content/ request made.
		Assert.Equal(0, content_requests());

		// Slowing the chime keeps the download scene on screen with partial progress long enough
		// to check it.
		Server.slow_path = chime;
		try
		{
			Viewer.press("on_folder_item");
			Assert.True(Viewer.in_scene("elsator_next_dialog"));
			Viewer.press("on_network_on");
			Assert.True(Viewer.until(() => Application.loadedLevelName == "elsator_next_download" && Viewer.find<Slider>("download_slider").value > 0));
			// The text shows the second of two files with a percentage from 1 to 99.
			Assert.Matches(@"^Downloading 2/2 \([1-9]\d?%\)$", text("download_text"));
			Assert.True(Viewer.in_scene("elsator_next_simple"));
		}
		finally { Server.slow_path = null; }
		// Both files are stored under cache names built from their folder and id.
		Assert.True(File.Exists(cache("previews_L0bbyPan01.png")) && File.Exists(cache("audios_Ch1meAudio.wav")));
		Viewer.press("on_next");
		Assert.True(Viewer.in_scene("cinema_1"));
		Assert.True(Viewer.until(() => GameObject.Find("audio")?.GetComponent<AudioSource>().clip != null));
		Assert.Equal("audios_Ch1meAudio", GameObject.Find("audio").GetComponent<AudioSource>().clip.name);
		Assert.Equal("previews_L0bbyPan01", GameObject.Find("sphere_left(Clone)").GetComponent<Renderer>().material.mainTexture.name);
		// Each file is fetched exactly once, then served from the cache.
		Assert.Single(Viewer.received("/content/previews/Sm4mPle0XyL0bbyPan01_lobby.png"));
		Assert.Single(Viewer.received(chime));
	}

	[Fact]
	public void cached_media_opens_in_a_new_session_without_dialog_or_download()
	{
		// A copy of the cached run opens with neither dialog nor download; 30 frames give any
		// stray request time to appear.
		Viewer.home(run_folder: cached_run(), dialog: false);
		Viewer.open_folder();
		Viewer.frames(30);
		Assert.Equal(0, content_requests());
	}

	[Fact]
	public void marker_download_asks_then_can_be_cancelled_half_way_and_completes_when_pressed_again()
	{
		in_lobby();
		Server.slow_path = photo;
		try
		{
			Viewer.press_marker("Photo");
			// Pressing the marker hides it while its dialog is open.
			Assert.Null(Viewer.marker("Photo"));
			Assert.Equal("This tour needs 0.0 MB. Download now?", text("StickDialog(Clone)/Text"));
			Viewer.press("ButtonYes");
			Assert.True(Viewer.until(() => Viewer.find<Slider>("download_slider")?.value > 0));
			Assert.Matches(@"^Downloading 1/1 \([1-9]\d?%\)$", text("StickDownload(Clone)/Text"));
			// Pressing No mid-download cancels it, brings the marker back and removes the download
			// panel.
			Viewer.press("ButtonNo");
			Assert.NotNull(Viewer.marker("Photo"));
			Assert.Null(GameObject.Find("StickDownload(Clone)"));
		}
		finally { Server.slow_path = null; }
		// Accepted once: no dialog now. Had the first transfer gone on, this would take its file, not fetch again.
		Viewer.press_marker("Photo");
		// With the network already accepted, the second press shows no dialog.
		Assert.Null(GameObject.Find("StickDialog(Clone)"));
		Assert.True(Viewer.until(() => Viewer.find<RawImage>("image_default").texture?.name == "images_Ph0t0Imag9"));
		// Two requests: the cancelled transfer and this completed one.
		Assert.Equal(2, Viewer.received(photo).Count);
		// A single matching file shows no partial file was left beside the complete one.
		Assert.Single(Directory.GetFiles(Core.get_instance().temporary_cache_path, "images_Ph0t0Imag9*"));

		// Gone from the cache, the file is fetched again by the same panel, which goes on again.
		File.Delete(cache("images_Ph0t0Imag9.png"));
		// The same press fetches the deleted file a third time, and the panel closes, bringing the
		// marker back.
		Viewer.press_marker("Photo");
		Assert.True(Viewer.until(() => Viewer.received(photo).Count == 3 && Viewer.marker("Photo") != null));

		// Opened as any dialog, the download dialog shows itself and its size.
		ElsatorDialog dialog = new ElsatorDialogDownload(0.5f, 0.5f, null);
		// 5452595 bytes is 5.2 × 1048576, shown with one decimal as 5.2 MB.
		dialog.open(new CacheFileRequest { total = 5452595 }, null, null);
		Assert.True(dialog.opened.activeSelf);
		Assert.Equal("This tour needs 5.2 MB. Download now?", dialog.text.text);
	}

	[Fact]
	public void streaming_video_plays_from_its_downloaded_file()
	{
		Viewer.home();
		Viewer.open_folder(2);
		// Any player in the scene counts, as long as its path is the cached file's file URL.
		Assert.True(Viewer.until(() => UnityEngine.Object.FindObjectsOfType<RenderHeads.Media.AVProVideo.MediaPlayer>().Any(p => p.m_VideoPath == "file://" + cache("videos_Cl1pVideo3.mp4"))));
		// The clip is downloaded once and then played from the cache.
		Assert.Single(Viewer.received("/content/videos/Sm4mPle0XyCl1pVideo3_clip.mp4"));
	}

	[Fact]
	public void loader_stops_offline_and_online_applies_the_preview_then_the_original()
	{
		Viewer.start();
		Assert.True(Viewer.in_scene("elsator_next_dialog"));
		RawImage image = new GameObject("target").AddComponent<RawImage>();
		var urls = new List<string> { Viewer.base_url + "/content/previews/Sm4mPle0XyGardenPan2_garden.png", Viewer.base_url + "/content/images/Sm4mPle0XyGardenPan2_garden.png" };
		// Offline, no loader component is attached and no texture is set.
		EngineHost.set_offline(true);
		image.load_from_urls_with_cache(urls, null);
		Viewer.frames(2);
		Assert.Null(image.GetComponent<CacheFileLoader>());
		Assert.Null(image.texture);
		EngineHost.set_offline(false);
		// Slowing the original makes the preview land first, so the preview-then-original order
		// can be observed.
		Server.slow_path = "/content/images/Sm4mPle0XyGardenPan2_garden.png";
		try
		{
			image.load_from_urls_with_cache(urls, null);
			Assert.True(Viewer.until(() => image.texture != null));
			Assert.Equal("previews_GardenPan2", image.texture.name);
			Assert.True(Viewer.until(() => image.texture.name == "images_GardenPan2"));
		}
		finally { Server.slow_path = null; }
		Viewer.frames(2);
		// The loader component removes itself once the original is applied.
		Assert.Null(image.GetComponent<CacheFileLoader>());
		Assert.Single(Viewer.received("/content/images/Sm4mPle0XyGardenPan2_garden.png"));
	}

	[Fact]
	public void purchase_dialog_grants_nothing_on_yes_and_shows_the_marker_again_on_no()
	{
		in_lobby();
		// Shown from the start (markers are timed once all are made), so showing it never undoes the hiding a press does.
		ElsatorLink premium = DataManager.get_instance().links.First(l => l._id == "link_premium");
		(premium.use_show_start, premium.show_start) = (true, 0);
		// Waiting for Website confirms the premium link's marker exists before the presses below.
		Assert.True(Viewer.until(() => Viewer.marker("Website") != null));
		Viewer.frames(3);
		Viewer.press_marker("Clip");
		Viewer.frames(2);
		// Pressing Clip opens the purchase dialog instead and hides the marker.
		Assert.Null(Viewer.marker("Clip"));
		Assert.Equal("Unlock for 4.99EUR?", text("StickDialog(Clone)/Text"));
		Viewer.press("ButtonNo");
		Assert.NotNull(Viewer.marker("Clip"));
		Viewer.press_marker("Clip");
		Viewer.press("ButtonYes");
		// Yes grants nothing: the dialog closes, the lobby stays active and the clip is never
		// requested.
		Viewer.frames(30);
		Assert.Null(GameObject.Find("StickDialog(Clone)"));
		Assert.Equal("cinema_1", Application.loadedLevelName);
		Assert.Equal("media_lobby", ElsatorMedia.active_media._id);
		Assert.Empty(Viewer.received("/content/videos/Sm4mPle0XyCl1pVideo3_clip.mp4"));

		// The media opened again makes its markers anew, their old dialogs gone: with the network accepted by
		// the purchase, the new Premium's purchase dialog is the only one.
		ElsatorMedia.active_media.navigate();
		Viewer.frames(1);
		Assert.True(Viewer.until(() => Viewer.marker("Website") != null));
		// FindObjectsOfTypeAll also returns inactive objects, so a single match proves no hidden
		// dialog from before survived.
		Assert.Single(Resources.FindObjectsOfTypeAll<Transform>(), t => t.name == "StickDialog(Clone)");
	}

	[Theory]
	[InlineData("http://h/o/content%2Fpreviews%2FSm4mPle0XyL0bbyPan01_lobby.png", "previews_L0bbyPan01.png")]
	[InlineData("http://h/content/images/short_name.png", "images_short_name.png")]
	public void cache_file_name_is_folder_and_second_id_group_with_extension(string url, string name)
	{
		// The first case shows that path separators encoded as %2F still yield the folder-based
		// cache name.
		Assert.Equal(Path.Combine(Core.get_instance().temporary_cache_path, name), new CacheFile(url).local_path());
	}

	/// <summary>
	/// A test file whose contents live under images and whose preview lives under previews;
	/// streaming and download default to true.
	/// </summary>
	static ElsatorFile file(string name, int size, bool streaming = true, bool download = true) => new ElsatorFile {
		streaming = streaming, download = download, size = size,
		contents_path = Viewer.base_url + "/content/images/" + name, preview_path = Viewer.base_url + "/content/previews/" + name };

	[Fact]
	public void request_merges_missing_downloadable_files_once_each_with_their_sizes()
	{
		// Starting offline keeps this test off the network, since it only builds requests.
		Viewer.start(offline: true);
		ElsatorFile cached = file("cached.png", 7), icon = file("icon.png", 100);
		Directory.CreateDirectory(Core.get_instance().temporary_cache_path);
		// A placeholder at cached's cache path marks it as already present.
		File.WriteAllText(new CacheFile(cached.get_urls(true)[0]).local_path(), "x");

		var none = new CacheFileRequest();
		none.merge(cached, true);
		none.merge(file("local.png", 5, streaming: false), true);
		none.merge(file("streamed.png", 5, download: false), true);
		// An already-cached file, a non-streaming file and a non-download file add nothing, so the
		// request is not required.
		Assert.False(none.required);
		Assert.Empty(none.urls);
		Assert.Equal(0, none.total);

		var request = new CacheFileRequest();
		request.merge(icon, true);
		request.merge(none);
		request.merge(icon, true);
		request.merge(file("unknown.png", -1), true);
		request.merge(file("pano.png", 50), false);
		// icon is counted once despite two merges, the empty request adds nothing, unknown adds
		// its URL but not its -1 size, and merging with false takes pano's preview URL, so the
		// total is 100 + 50 = 150.
		Assert.True(request.required);
		Assert.Equal(new[] { icon.contents_path, file("unknown.png", -1).contents_path, file("pano.png", 50).preview_path }, request.urls);
		Assert.Equal(150, request.total);
	}

	[Fact]
	public void start_counts_urls_not_cached_and_cancel_drops_running_and_queued_ones()
	{
		Viewer.start();
		Assert.True(Viewer.in_scene("elsator_next_dialog"));
		CacheFileManager manager = Core.get_instance().cache_file_manager;
		string slow = Viewer.base_url + photo, queued = Viewer.base_url + "/content/images/Sm4mPle0XyMapImage05_map.png";
		string cached = Viewer.base_url + "/content/images/Sm4mPle0XyInf0Image4_info.png";
		Directory.CreateDirectory(Core.get_instance().temporary_cache_path);
		File.WriteAllText(new CacheFile(cached).local_path(), "x");
		var done = new List<string>();
		float progress = 0;
		// A list holding only cached URLs starts no transfer, so the call returns 0.
		Assert.Equal(0, manager.start(new List<string> { cached }, done.Add, null));
		Server.slow_path = photo;
		try
		{
			// Of cached, slow, queued and slow, the cached URL is skipped and the repeated slow
			// URL counts once, giving 2.
			Assert.Equal(2, manager.start(new List<string> { cached, slow, queued, slow }, done.Add, (url, p) => progress = p));
			Assert.True(Viewer.until(() => progress > 0));
			manager.cancel(new List<string> { slow, queued });
			// Cancelling removes the running file's partial copy within 1000 ms; the extra frames
			// let any late callback or request show up.
			Assert.True(Viewer.until(() => Directory.GetFiles(Core.get_instance().temporary_cache_path, "images_Ph0t0Imag9*").Length == 0, 1000));
			Viewer.frames(10);
		}
		finally { Server.slow_path = null; }
		Assert.Empty(done);
		// The queued URL is dropped before it is ever requested, and no done callback fires.
		Assert.Empty(Viewer.received("/content/images/Sm4mPle0XyMapImage05_map.png"));

		// A restart fetches the slow file again to completion, making two requests for it in
		// total.
		Assert.Equal(1, manager.start(new List<string> { slow }, done.Add, null));
		Assert.True(Viewer.until(() => done.Count == 1));
		Assert.True(File.Exists(new CacheFile(slow).local_path()));
		Assert.Equal(2, Viewer.received(photo).Count);
	}
}
