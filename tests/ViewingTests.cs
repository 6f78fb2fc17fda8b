using System;
using System.IO;
using System.Linq;
using System.Threading;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ViewingTests
{
	/// <summary>
	/// Enumerable.First throws when no media has the id, so a wrong id fails the test at once
	/// instead of returning null.
	/// </summary>
	static ElsatorMedia media(string id) => DataManager.get_instance().medias.First(m => m._id == id);
	/// <summary>
	/// GameObject.Find only finds active objects, so this is true while an active clone of the
	/// sticky hotspot panel is in the scene.
	/// </summary>
	static bool panel_open() => GameObject.Find("StickHotspot(Clone)") != null;

	/// <summary>The home screen after the start-up dialog; the lobby's questions are left out (their canvas, another
	/// job's, would stand before the markers).</summary>
	static void home()
	{
		Viewer.home();
		DataManager.get_instance().questions.Clear();
	}

	/// <summary>Hotspots, links, actions and inputs of the media (its markers, once all are made).</summary>
	static int items(string id)
	{
		DataManager d = DataManager.get_instance();
		// The hotspots are cast to ElsatorBase so all four lists share one element type for
		// SelectMany. An item whose media is null counts as not matching, because null?._id is
		// never equal to id.
		return new[] { d.hotspots.Cast<ElsatorBase>(), d.links, d.actions, d.inputs }.SelectMany(l => l).Count(i => i.media?._id == id);
	}

	/// <summary>
	/// Navigates to the media and waits in cinema_1 until the marker count is exact. A negative
	/// count, the default, means "expect items(id)". Callers pass twice that number for dual view,
	/// or one fewer when a marker starts hidden by its timing. The failure message reports the
	/// count actually seen.
	/// </summary>
	static void view(string id, int count = -1)
	{
		media(id).navigate();
		Assert.True(Viewer.in_scene("cinema_1"));
		Assert.True(Viewer.until(() => Viewer.markers().Length == (count < 0 ? items(id) : count)), Viewer.markers().Length + " markers");
		// Two more frames pass before the caller inspects the scene.
		Viewer.frames(2);
	}

	static void look_at(GameObject go)
	{
		// The direction runs from the camera, not from the origin. Yaw is atan2(x, z) and pitch is
		// asin(y / |d|), both in degrees. For example, d = (1, 0, 1) gives yaw 45 and pitch 0, and
		// d = (0, 2, 0) gives pitch 90.
		Vector3 d = go.transform.position - Camera.main.transform.position;
		EngineHost.look(Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg, (float)Math.Asin(d.y / d.magnitude) * Mathf.Rad2Deg);
	}

	/// <summary>A controller click at go, then the gaze moves off to an empty spot.</summary>
	static void click(GameObject go)
	{
		look_at(go);
		EngineHost.click();
		Viewer.frames(1);
		// Pitch 80 turns the gaze nearly straight up, so the clicked marker no longer holds the
		// gaze and the next look_at starts from no marker.
		EngineHost.look(0, 80);
	}

	static string output(Action run)
	{
		TextWriter before = Console.Out;
		var text = new StringWriter();
		Console.SetOut(text);
		// The finally block restores the previous writer even when run throws, so a failing
		// assertion inside run still leaves Console.Out as it was.
		try { run(); } finally { Console.SetOut(before); }
		return text.ToString();
	}

	[Fact]
	public void a_media_opens_in_the_cinema_with_its_screen_and_one_marker_per_frame()
	{
		home();
		Viewer.open_folder(timeout_ms: 15000);
		var counts = new System.Collections.Generic.List<int>();
		// Each poll records the current marker count, and polling stops once it reaches the
		// lobby's item count.
		Assert.True(Viewer.until(() => { counts.Add(Viewer.markers().Length); return counts.Last() == items("media_lobby"); }));
		// Between two consecutive polls the count never drops and grows by at most one. For
		// example, 0, 1, 1, 2 passes, but 0, 2 fails.
		Assert.All(counts.Zip(counts.Skip(1)), c => Assert.InRange(c.Second - c.First, 0, 1));

		Assert.True(Viewer.until(() => EngineHost.show("roll").Contains("L0bbyPan01")), EngineHost.show("roll"));
		// Each label must carry the icon for its kind of item: hotspot, link, home link, or
		// action.
		foreach (var (label, icon) in new[] { ("Info", "icon_hotspot"), ("Garden", "icon_link"), ("Lobby", "icon_home"), ("Website", "icon_action") })
			Assert.Equal(icon, Viewer.marker(label).GetComponent<HotspotHolder>().icon.texture.name);
		// (u, v) = (30%, 50%) and (50%, 55%) with offset_y 0: yaw 360u, pitch 90 - 180v.
		foreach (var (label, yaw, pitch) in new[] { ("Info", 108f, 0f), ("Garden", 180f, -9f) })
		{
			// Worked check: u = 0.30 gives yaw 108, and v = 0.50 gives pitch 90 - 90 = 0. For
			// Garden, u = 0.50 gives yaw 180, and v = 0.55 gives 90 - 99 = -9.
			Vector3 d = Viewer.marker(label).transform.position.normalized;
			// Atan2 returns -180 to 180, and adding 360 then taking modulo 360 maps that to 0 to
			// 360, so 180 and 108 compare directly. The final argument is the decimal precision.
			Assert.Equal(yaw, (Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg + 360) % 360, 1);
			Assert.Equal(pitch, (float)Math.Asin(d.y) * Mathf.Rad2Deg, 1);
			Assert.Equal(0.8f, Viewer.marker(label).transform.localScale.x, 3);
		}
	}

	[Fact]
	public void a_stereoscopic_media_in_dual_view_gets_a_screen_and_a_marker_per_eye()
	{
		home();
		// A top-bottom stereo projection together with dual view should build one sphere and one
		// marker set per eye.
		media("media_lobby").panoramic = "360_3d";
		Core.get_instance().dual_view = true;
		view("media_lobby", 2 * items("media_lobby"));
		Assert.Equal(VRUtils.left_eye_layer_id, GameObject.Find("sphere_left(Clone)").layer);
		Assert.Equal(VRUtils.right_eye_layer_id, GameObject.Find("sphere_right(Clone)").layer);
		// Exactly half of the markers sit on the right-eye layer, one per item.
		Assert.Equal(items("media_lobby"), Viewer.markers().Count(h => h.gameObject.layer == VRUtils.right_eye_layer_id));
	}

	[Fact]
	public void gaze_fills_and_presses_a_hotspot_and_looking_away_fades_its_panels()
	{
		home();
		view("media_lobby");
		look_at(Viewer.marker("Info"));
		// The stopwatch bounds how long the gaze fill takes: no sooner than one second and no
		// later than five.
		var clock = System.Diagnostics.Stopwatch.StartNew();
		Assert.True(Viewer.until(() => Core.get_instance().hotspot_visiblity == 1));
		Assert.InRange(clock.ElapsedMilliseconds, 1000, 5000);
		Assert.True(Viewer.until(() => Viewer.find<RawImage>("image_default").texture?.name.Contains("Inf0Image4") == true));
		Assert.Equal("Welcome to the sample tour.", Viewer.find<Text>("text").text);
		// This hotspot fills only the default image slot, so the fullscreen slot stays empty.
		Assert.Null(Viewer.find<RawImage>("image_fullscreen").texture);

		EngineHost.look(0, 80);
		// After the gaze leaves, visibility falls back to 0 within four seconds. Two more frames
		// then let the fade apply to the text alpha and the image.
		Assert.True(Viewer.until(() => Core.get_instance().hotspot_visiblity == 0, 4000));
		Viewer.frames(2);
		Assert.Equal(0, Viewer.find<Text>("text").color.a);
		Assert.Null(Viewer.find<RawImage>("image_default").texture);
	}

	[Fact]
	public void a_hotspot_panel_cleared_before_its_image_arrives_stays_empty()
	{
		home();
		view("media_lobby");
		// Requests for this one image path are delayed, so the image reaches the cache only after
		// the panel has been cleared.
		Server.slow_path = "/content/images/Sm4mPle0XyInf0Image4_info.png";
		try
		{
			// The click's gaze frame fades the panel at once; the image comes two seconds later.
			string said = output(() =>
			{
				click(Viewer.marker("Info"));
				// The file appearing in the temporary cache shows that the delayed download
				// finished. The ten frames then give any late handler time to run.
				Assert.True(Viewer.until(() => File.Exists(Path.Combine(Core.get_instance().temporary_cache_path, "images_Inf0Image4.png"))));
				Viewer.frames(10);
			});
			Assert.DoesNotContain("Exception", said);
		}
		finally { Server.slow_path = null; }
		// The late image must not be put onto a panel that was already cleared.
		Assert.Null(Viewer.find<RawImage>("image_default").texture);
	}

	[Fact]
	public void a_hotspot_pressed_straight_after_another_plays_its_own_audio()
	{
		home();
		ElsatorHotspot info = DataManager.get_instance().hotspots.First(h => h._id == "hotspot_info");
		ElsatorHotspot photo = DataManager.get_instance().hotspots.First(h => h._id == "hotspot_photo");
		(info.audio, photo.audio, photo.image) = (media("media_lobby").audio, media("media_lobby").audio, null);
		view("media_lobby");
		// Both hotspots play through this single AudioSource.
		AudioSource source = Viewer.find<AudioSource>("hotspot");
		// The hotspot is pressed directly, without gazing at it.
		info.on_focus_button_pressed(null);
		Assert.True(Viewer.until(() => source.isPlaying));
		// The test waits for the first clip to finish. The same source must then start again for
		// the second hotspot within three seconds.
		Assert.True(Viewer.until(() => !source.isPlaying));
		photo.on_focus_button_pressed(null);
		Assert.True(Viewer.until(() => source.isPlaying, 3000));
	}

	[Fact]
	public void a_controller_click_presses_the_action_at_the_gaze_and_on_an_empty_spot_presses_nothing()
	{
		home();
		view("media_lobby");
		int none = 0;
		// The counter counts clicks that land on no marker.
		Core.get_instance().on_click_none_callback = () => none++;
		Assert.Contains("OpenURL: https://example.com/", output(() => click(Viewer.marker("Website"))));
		ElsatorAction action = DataManager.get_instance().actions.First();
		// Switching the action to a phone call changes the opened URL to the tel scheme built from
		// phone_number.
		action.method = "phonecall";
		action.phone_number = "0123";
		Assert.Contains("OpenURL: tel://0123", output(() => click(Viewer.marker("Website"))));
		// Both clicks hit the marker, so the empty-click callback never fired.
		Assert.Equal(0, none);

		EngineHost.look(0, 80);
		string said = output(() => { EngineHost.click(); Viewer.frames(2); });
		// A click with the gaze on an empty spot fires the callback once, opens nothing, and stays
		// on the lobby media.
		Assert.Equal(1, none);
		Assert.DoesNotContain("OpenURL", said);
		Assert.Equal("media_lobby", ElsatorMedia.active_media._id);
	}

	[Fact]
	public void a_sticky_hotspot_opens_its_panel_and_closes_by_its_close_button_or_a_second_press()
	{
		home();
		view("media_garden");
		GameObject map = Viewer.marker("Map");
		look_at(map);
		// Gazing alone opens the sticky panel within five seconds, and the Map marker is
		// deactivated while the panel is shown.
		Assert.True(Viewer.until(panel_open, 5000));
		Assert.False(map.activeSelf);
		// Only the default close button exists, because this panel has no fullscreen image.
		Assert.Null(GameObject.Find("CloseFullscreen"));
		Assert.True(Viewer.until(() => Viewer.find<RawImage>("ImageDefault").texture?.name.Contains("MapImage05") == true));

		Viewer.press("CloseDefault");
		Assert.False(panel_open());
		Assert.True(map.activeSelf);

		click(map);
		Assert.True(panel_open());
		// Closing through the close button's on_focus_button_pressed must also remove the panel
		// and bring the marker back.
		Viewer.press("CloseDefault/on_focus_button_pressed");
		Assert.False(panel_open());
		Assert.True(map.activeSelf);

		// Built again while its marker stands, the hotspot keeps its panel.
		DataManager.get_instance().hotspots.First(h => h._id == "hotspot_map").create(elsator_cinema.active.root_object);
		// Clicking after the rebuild must print no exception and must still open the panel.
		Assert.DoesNotContain("Exception", output(() => click(map)));
		Assert.True(panel_open());
	}

	[Fact]
	public void links_go_to_their_destination_in_the_same_cinema_and_home_links_go_home()
	{
		home();
		// With no timeout, the clip does not leave on its own before the home link is tested.
		media("media_clip").timeout = "none";
		view("media_lobby");
		elsator_cinema cinema = elsator_cinema.active;
		look_at(Viewer.marker("Garden"));
		Assert.True(Viewer.until(() => ElsatorMedia.active_media._id == "media_garden", 5000));
		Assert.True(Viewer.until(() => Viewer.markers().Length == items("media_garden")));
		// Following a link reuses the same cinema object and replaces only the markers, so none of
		// the lobby's markers remain.
		Assert.Same(cinema, elsator_cinema.active);
		Assert.Null(Viewer.marker("Info"));

		// link_next has no destination in the bundle: it leads to the next media.
		Assert.Equal("media_clip", DataManager.get_instance().links.First(l => l._id == "link_next").destination._id);
		look_at(Viewer.marker("Clip"));
		Assert.True(Viewer.until(() => ElsatorMedia.active_media._id == "media_clip", 8000));
		Assert.True(Viewer.until(() => Viewer.markers().Length == items("media_clip")));

		look_at(Viewer.marker("Lobby"));
		// The Lobby marker is a home link, so gazing at it loads the home list scene within five
		// seconds.
		Assert.True(Viewer.in_scene("elsator_home_list", 5000), Application.loadedLevelName);

		// A video destination is not preloaded: its preload completes once, at once.
		int preloaded = 0;
		media("media_clip").do_preload(() => preloaded++);
		Viewer.frames(2);
		// The callback runs exactly once, within two frames.
		Assert.Equal(1, preloaded);
	}

	[Fact]
	public void inputs_cycle_through_their_states_and_navigate_once_all_are_on_target()
	{
		home();
		// A with no destination of its own (B's decides) and a larger icon.
		ElsatorInput input_a = DataManager.get_instance().inputs.First(i => i._id == "input_a");
		(input_a.destination, input_a.icon_size) = (null, 150);
		view("media_garden");
		// Markers are found by label prefix. The label shows the prefix, the current state over
		// the state count, and a flag.
		GameObject a = Viewer.markers().First(h => h.label.text.StartsWith("0-2-")).gameObject;
		GameObject b = Viewer.markers().First(h => h.label.text.StartsWith("0-1-")).gameObject;
		string label(GameObject go) => go.GetComponent<HotspotHolder>().label.text;

		// An icon load that starts while the last one still runs is dropped: each press waits for its icon.
		bool icon(int state) => a.GetComponent<HotspotHolder>().icon.texture?.name.Contains("StateIcon" + state) == true;
		Assert.True(Viewer.until(() => icon(0)));
		Assert.DoesNotContain("Exception", output(() => click(a)));
		Assert.True(Viewer.until(() => label(a) == "0-2-1/3 False" && icon(1), 8000), label(a));
		Assert.True(a.activeSelf);
		click(a);
		// States advance 0, 1, 2, then wrap to 0. The flag reads True only at state 2, the state
		// the test treats as on target.
		Assert.Equal("0-2-2/3 True", label(a));
		Assert.True(Viewer.until(() => icon(2)));
		click(a);
		Assert.Equal("0-2-0/3 False", label(a));
		click(a);
		// These two clicks bring A back to state 2. The scene stays on the garden, because A has
		// no destination and B is not yet on target.
		click(a);
		Viewer.frames(5);
		Assert.Equal("media_garden", ElsatorMedia.active_media._id);
		// An icon_size of 150 still yields a 120 by 120 icon.
		Assert.Equal(new Vector2(120, 120), a.GetComponent<HotspotHolder>().icon.rectTransform.sizeDelta);

		click(b);
		// Pressing B puts every input on target, and B's destination, the clip, opens.
		Assert.True(Viewer.until(() => ElsatorMedia.active_media._id == "media_clip", 8000));
	}

	[Fact]
	public void timings_show_hide_and_auto_press_markers_and_a_timeout_leaves_once()
	{
		home();
		ElsatorLink link = DataManager.get_instance().links.First(l => l._id == "link_next");
		(link.use_show_start, link.show_start, link.use_show_end, link.show_end) = (true, 800, true, 1500);
		ElsatorHotspot map = DataManager.get_instance().hotspots.First(h => h._id == "hotspot_map");
		(map.use_play_start, map.play_start, map.use_play_end, map.play_end) = (true, 500, true, 1200);
		ElsatorMedia garden = media("media_garden");
		(garden.timeout, garden.timeout_duration, garden.destination) = ("simple", 2000, media("media_lobby"));
		int shown = 0;
		// The counter counts every scene_shown event from here on.
		EventManager.get_instance().add_callback("scene_shown", d => shown++);
		// One marker fewer is expected, because the link starts hidden until its show start.
		view("media_garden", items("media_garden") - 1);

		// The waits follow the timeline in order: the panel opens, Clip appears, the panel closes,
		// Clip hides, and then the timeout moves to the lobby.
		Assert.True(Viewer.until(panel_open, 2000));
		Assert.True(Viewer.until(() => Viewer.marker("Clip") != null, 2000));
		Assert.True(Viewer.until(() => !panel_open(), 2000));
		Assert.True(Viewer.until(() => Viewer.marker("Clip") == null, 2000));
		Assert.False(panel_open());
		Assert.Equal("media_garden", ElsatorMedia.active_media._id);
		Assert.True(Viewer.until(() => ElsatorMedia.active_media._id == "media_lobby", 3000));
		Viewer.frames(30);
		// Thirty frames after arriving, only two scene_shown events exist, one for the garden and
		// one for the lobby, so the timeout fired once.
		Assert.Equal(2, shown);
	}

	[Theory]
	[InlineData("none")]
	[InlineData("stop")]
	[InlineData("videoend")]
	public void a_video_ends_its_loading_at_the_first_frame_and_at_its_end_loops_stops_or_goes_on(string transition)
	{
		home();
		(media("media_clip").transition, media("media_clip").timeout) = (transition, "none");
		media("media_clip").navigate();
		Assert.True(Viewer.in_scene("cinema_1"));
		RawImage loading = Viewer.find<RawImage>("media_loading");
		// The loading image shows while the first frame is not ready and hides once it is.
		Assert.True(Viewer.until(() => loading.enabled && !ElsatorMedia.active_media.video_first_frame_ready));
		Assert.True(Viewer.until(() => !loading.enabled));
		Assert.True(ElsatorMedia.active_media.video_first_frame_ready);
		Assert.Contains("Cl1pVideo3", EngineHost.show("roll"));

		IMediaControl control = elsator_cinema.active.active_media_player.Control;
		// Seeking to 2900 puts the clip's end within the three-second waits below.
		control.SeekFast(2900);
		if (transition == "none")
		{
			// With "none", playback loops: the time drops back under a second and keeps playing.
			Assert.True(Viewer.until(() => control.GetCurrentTimeMs() < 1000, 3000));
			Viewer.frames(20);
			Assert.True(control.IsPlaying());
			Assert.InRange(elsator_cinema.active.get_current_time(), 1, 1500);
		}
		else if (transition == "stop")
		{
			Assert.True(Viewer.until(() => !control.IsPlaying(), 3000));
			Assert.Equal("media_clip", ElsatorMedia.active_media._id);
		}
		else
			Assert.True(Viewer.until(() => ElsatorMedia.active_media._id == "media_lobby", 5000));
	}

	[Fact]
	public void branding_272_plays_videos_with_easy_movie_texture()
	{
		home();
		// A branding entry with level 272 makes the screen play through MediaPlayerCtrl instead of
		// MediaPlayer.
		DataManager.get_instance().brandings.Add(new ElsatorBranding { branding_level_id = 272, text = "aaavr_compatible" });
		(media("media_clip").transition, media("media_clip").timeout) = ("stop", "none");
		media("media_clip").navigate();
		Assert.True(Viewer.in_scene("cinema_1"));
		GameObject screen = GameObject.Find("sphere_left(Clone)");
		// The null-conditional covers the frames before the component is added.
		Assert.True(Viewer.until(() => screen.GetComponent<MediaPlayerCtrl>()?.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING));
		Assert.Null(screen.GetComponent<MediaPlayer>());
		Assert.Contains("Cl1pVideo3", EngineHost.show("roll"));
		screen.GetComponent<MediaPlayerCtrl>().SeekTo(2900);
		// With the "stop" transition, reaching the end leaves the player in the STOPPED state.
		Assert.True(Viewer.until(() => screen.GetComponent<MediaPlayerCtrl>().GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.STOPPED, 3000));
	}

	[Fact]
	public void music_2d_carries_on_across_scenes_and_3d_music_is_rebuilt_in_the_scene()
	{
		home();
		ElsatorFile chime = media("media_lobby").audio;
		(media("media_lobby").music, media("media_lobby").music_loop) = (chime, false);
		(media("media_clip").music, media("media_clip").music_spatial, media("media_clip").timeout) = (chime, true, "none");
		view("media_lobby");
		AudioSource music = GameObject.Find("music").GetComponent<AudioSource>();
		Assert.True(Viewer.until(() => music.isPlaying));
		music.time = 0.2f;
		// The garden is reached through the elsator_next_simple scene, whose on_next button
		// returns to cinema_1.
		ElsatorMedia.start(media("media_garden"));
		Assert.True(Viewer.in_scene("elsator_next_simple", 8000), Application.loadedLevelName);
		Viewer.press("on_next");
		Assert.True(Viewer.in_scene("cinema_1"));
		Assert.Same(music, GameObject.Find("music").GetComponent<AudioSource>());
		// The same AudioSource survives the scene change. Its time stays at 0.2 or beyond, so it
		// kept playing instead of restarting at 0.
		Assert.InRange(music.time, 0.2f, 2f);

		view("media_clip");
		AudioSource music_3d = GameObject.Find("music").GetComponent<AudioSource>();
		Assert.NotSame(music, music_3d);
		// Spatial music gets a new, fully 3D source (spatialBlend 1) under the cinema root.
		Assert.Equal(1, music_3d.spatialBlend);
		Assert.Equal(elsator_cinema.active.root_object.transform, music_3d.transform.parent);
		Assert.True(Viewer.until(() => music_3d.isPlaying));
	}

	[Fact]
	public void four_channel_sound_follows_the_head_and_spatial_audio_starts_with_the_first_video_frame()
	{
		home();
		ElsatorMedia garden = media("media_garden");
		garden.spatial_fl = garden.spatial_fr = garden.spatial_bl = garden.spatial_br = media("media_lobby").audio;
		view("media_garden");
		AudioSource source(string name) => GameObject.Find(name).GetComponent<AudioSource>();
		// Tuples are ordered yaw, fl, fr, br, bl. Facing a channel gives that channel volume 1. At
		// 45 degrees, fl and fr each get 0.707, that is √2/2.
		foreach (var (yaw, fl, fr, br, bl) in new[] { (0f, 1f, 0f, 0f, 0f), (90f, 0f, 1f, 0f, 0f), (180f, 0f, 0f, 1f, 0f), (270f, 0f, 0f, 0f, 1f), (45f, 0.707f, 0.707f, 0f, 0f) })
		{
			EngineHost.look(yaw, 0);
			Viewer.frames(1);
			// Volumes are rounded to three decimals and compared in the order fl, fr, br, bl.
			Assert.Equal(new[] { fl, fr, br, bl }, new[] { "fl", "fr", "br", "bl" }.Select(c => (float)Math.Round(source("spatial_" + c + "_object").volume, 3)));
		}
		Assert.True(Viewer.until(() => source("spatial_fl_object").isPlaying));

		Directory.CreateDirectory(Application.streamingAssetsPath);
		// This writes a 16-byte file at the name the spatial_audio hash and extension give.
		File.WriteAllBytes(Path.Combine(Application.streamingAssetsPath, "Sp4t1al.tbe"), new byte[16]);
		media("media_clip").spatial_audio = new ElsatorFile { hash = "Sp4t1al", extension = ".tbe" };
		media("media_clip").navigate();
		Viewer.frames(1);
		// Navigating to a media with spatial audio removes the four-channel objects.
		Assert.Null(GameObject.Find("spatial_fl_object"));
		TBE.TBSpatDecoder decoder = GameObject.Find("spatial_audio").GetComponent<TBE.TBSpatDecoder>();
		// The decoder's private playing field is read by reflection.
		bool playing() => (bool)typeof(TBE.TBSpatDecoder).GetField("playing", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(decoder);
		// The wait ends when either becomes true, and then both must be true. If the decoder
		// started before the first frame, the assertion on video_first_frame_ready would fail.
		Assert.True(Viewer.until(() => ElsatorMedia.active_media.video_first_frame_ready || playing()));
		Assert.True(ElsatorMedia.active_media.video_first_frame_ready);
		Assert.True(playing());
	}

	[Fact]
	public void dragging_a_finger_turns_the_view()
	{
		home();
		view("media_lobby");
		Transform root = GameObject.Find("root_touch").transform;
		// The finger moves 100 px right and 20 px up in one frame, then lifts.
		EngineHost.pointer(500, 300, true);
		Viewer.frames(1);
		EngineHost.pointer(600, 280, true);
		Viewer.frames(1);
		EngineHost.pointer(600, 280, false);
		Viewer.frames(1);
		// Each pixel turns the view by Deg2Rad × 5 degrees. That gives 100 × 0.0873 ≈ 8.73 degrees
		// of yaw and 20 × 0.0873 ≈ 1.75 degrees of pitch.
		Assert.Equal(100 * Mathf.Deg2Rad * 5, root.rotation.eulerAngles.y, 2);
		Assert.Equal(20 * Mathf.Deg2Rad * 5, root.rotation.eulerAngles.x, 2);
	}

	/// <summary>
	/// Each row pairs a panoramic and geometry with the projection expected. For example, "",
	/// "dome" and "720" all give Spherical, while "360_3d" with "cube" gives TopBottomSpherial.
	/// </summary>
	[Theory]
	[InlineData("", "default", VRUtils.VRType.Spherical)]
	[InlineData("360", "cube", VRUtils.VRType.SphericalCube)]
	[InlineData("360", "pyramid", VRUtils.VRType.SphericalPyramid)]
	[InlineData("360", "dome", VRUtils.VRType.Spherical)]
	[InlineData("360_3d", "cube", VRUtils.VRType.TopBottomSpherial)]
	[InlineData("180", "default", VRUtils.VRType.Single180)]
	[InlineData("180_sbs", "default", VRUtils.VRType.LeftRight180)]
	[InlineData("180_stack", "default", VRUtils.VRType.TopBottom180)]
	[InlineData("cubic_3d_sbs", "default", VRUtils.VRType.cubic_3d_sbs)]
	[InlineData("cubic_3d_stack", "default", VRUtils.VRType.cubic_3d_stack)]
	[InlineData("720", "default", VRUtils.VRType.Spherical)]
	public void the_projection_follows_panoramic_and_geometry(string panoramic, string geometry, VRUtils.VRType type)
	{
		Assert.Equal(type, new ElsatorMedia { panoramic = panoramic, geometry = geometry }.get_vr_type());
	}

	[Fact]
	public void focus_fills_while_gazed_presses_once_per_fill_and_rearms_after_the_gaze_leaves()
	{
		EngineHost.reset();
		FocusData.speed = 5;
		var f = new FocusData();
		int focus = 0, defocus = 0, filled = 0;
		(f.on_focus_action, f.on_defocus_action, f.on_filled_action) = (() => focus++, () => defocus++, () => filled++);
		// Each step advances the engine, sleeps 15 ms, and updates the focus with or without gaze.
		FocusState run(bool gazed) { EngineHost.step(); Thread.Sleep(15); f.update(gazed); return f.state; }

		Assert.IsType<FocusStateIncrease>(run(true));
		Assert.IsType<FocusStateIncrease>(run(true));
		// The focus callback fires once, on the first gazed update, not on every update.
		Assert.Equal((1, 0), (focus, defocus));
		Assert.True(Viewer.until(() => run(true) is FocusStatePressed, 3000));
		run(true);
		run(true);
		// Staying gazed after the press keeps the Pressed state and does not fill again.
		Assert.Equal((1, f.state.GetType()), (filled, typeof(FocusStatePressed)));
		Assert.IsType<FocusStateDecrease>(run(false));
		Assert.True(Viewer.until(() => run(false) is FocusStateIdle, 3000));
		// Once the gaze leaves, the focus drains back to Idle and reports itself unfilled.
		Assert.True(f.is_unfilled());

		f.continuous = true;
		// With continuous set, gazing refills repeatedly. The focus count also reaches 3, one per
		// fill.
		Assert.True(Viewer.until(() => { run(true); return filled == 3; }, 3000));
		Assert.Equal(3, focus);

		(f.continuous, f.refocus) = (false, false);
		Assert.True(Viewer.until(() => run(true) is FocusStatePressed, 3000));
		// With neither continuous nor refocus, a filled focus stays Pressed even after the gaze
		// leaves.
		Assert.IsType<FocusStatePressed>(run(false));
	}
}
