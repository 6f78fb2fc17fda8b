using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Brandings before the viewer, skip-home mode, the code entry and advertisements.</summary>
public class BrandingTests : IDisposable
{
	/// <summary>
	/// A longer wait, passed to Viewer.in_scene and Viewer.until, for steps that load the whole
	/// second bundle.
	/// </summary>
	const int slow = 20000;
	static readonly string ads_file = Path.Combine(Viewer.data_folder, "ads.json");
	/// <summary>
	/// Read once when the type loads; Dispose writes it back, so an ad list written by serve_ad
	/// never reaches a later test.
	/// </summary>
	static readonly string ads = File.ReadAllText(ads_file);
	readonly TextWriter console = Console.Out;
	readonly StringWriter printed = new StringWriter();

	/// <summary>
	/// Output is captured so tests can look for "OpenURL:" lines and for printed exceptions;
	/// Dispose puts the console back.
	/// </summary>
	public BrandingTests() { Console.SetOut(printed); }

	public void Dispose() { File.WriteAllText(ads_file, ads); Console.SetOut(console); }

	/// <summary>The second sample project (brandings intro 4, chooser 3, ad 5, code 7, grid 6) at its home.</summary>
	static void start_second(bool skip_home = false, bool dual_view = false)
	{
		Viewer.start(c => { c.bundle_hash = "skip_home_bundle"; c.skip_home = skip_home; c.dual_view = dual_view; });
		Assert.True(Viewer.in_scene("elsator_home", slow), Application.loadedLevelName);
	}

	/// <summary>Each scene built from now on, with the template of the branding then active.</summary>
	static List<string> record(bool slider = false)
	{
		var seen = new List<string>();
		// This replaces the scene builder, so only the list from the latest call to record keeps
		// growing.
		EngineHost.scene_builder = name =>
		{
			// Each entry is "scene:template", e.g. "elsator_next_simple:4". The template is the
			// one active when the scene is built, and the entry ends in a bare colon when no
			// branding is active.
			seen.Add(name + ":" + ElsatorBranding.active_branding?.template_level_id);
			Scenes.build(name);
			if (slider && name == "elsator_next_simple") new GameObject("download_slider").AddComponent<Slider>();
		};
		return seen;
	}

	static int template() => ElsatorBranding.active_branding.template_level_id;
	/// <summary>
	/// Null when the RawImage or its texture is missing.
	/// </summary>
	static string texture(string name) { var t = Viewer.find<RawImage>(name)?.texture; return t == null ? null : t.name; }
	static bool shown(string name) => GameObject.Find(name) != null;
	static string captions() => string.Join(",", GameObject.Find("scroll_contents").GetComponentsInChildren<Text>().Select(t => t.text));

	[Fact]
	public void starting_a_media_walks_the_intro_branding_then_starts_the_viewer()
	{
		Viewer.home();
		Viewer.press("on_folder_item");
		Assert.True(Viewer.in_scene("elsator_next_simple", 15000), Application.loadedLevelName);
		Assert.Equal(4, template());
		Assert.True(Viewer.until(() => texture("background_image") == "images_Intr0Back6"));
		Viewer.press("on_next");
		Assert.True(Viewer.in_scene("cinema_1"), Application.loadedLevelName);
		Assert.Equal("media_lobby", ElsatorMedia.active_media._id);
	}

	[Theory]
	[InlineData("on_dualview_off", false, "elsator_next_simple:4,elsator_next_simple:3,builtin_advertisement_online:5")]
	[InlineData("on_dualview_on", true, "elsator_next_simple:4,builtin_advertisement_online:5")]
	public void brandings_go_on_in_order_and_dual_view_skips_the_chooser(string button, bool dual_view, string walked)
	{
		start_second();
		var seen = record();
		Viewer.press("on_start_vr");
		Assert.True(Viewer.in_scene("elsator_next_simple"));
		Viewer.press(button);
		Assert.Equal(dual_view, Core.get_instance().dual_view);
		// With dual view off, the second scene is the chooser (template 3), which still needs
		// on_next. With dual view on, the second scene is already the ad.
		Assert.True(Viewer.until(() => seen.Count == 2));
		Viewer.frames(1);
		if (Application.loadedLevelName == "elsator_next_simple") Viewer.press("on_next");
		Assert.True(Viewer.in_scene("builtin_advertisement_online"), Application.loadedLevelName);
		Assert.Equal(walked, string.Join(",", seen));
	}

	[Fact]
	public void back_goes_to_the_previous_branding_then_home()
	{
		start_second(dual_view: true);
		Viewer.press("on_start_vr");
		Assert.True(Viewer.in_scene("elsator_next_simple"));
		Viewer.press("on_next");
		Assert.True(Viewer.in_scene("builtin_advertisement_online"), Application.loadedLevelName);
		var seen = record();
		// Each back waits for one more recorded scene. From the ad (5) this goes to the chooser
		// (3), then to the intro (4), then home.
		for (int i = 0; i < 3; i++) { ElsatorBranding.active_branding.back(); Viewer.until(() => seen.Count > i); }
		Assert.True(Viewer.in_scene("elsator_home"), Application.loadedLevelName);
		Assert.Equal("elsator_next_simple:3,elsator_next_simple:4,elsator_home:4", string.Join(",", seen));
	}

	[Theory]
	[InlineData(false, "background_image_dualview_off", "images_Inf0Image4", "background_image_dualview_on")]
	[InlineData(true, "background_image_dualview_on", "images_MapImage05", "background_image_dualview_off")]
	public void intro_fills_its_images_by_tag_and_hides_the_other_dual_view_twin(bool dual_view, string twin, string image, string hidden)
	{
		start_second(dual_view: dual_view);
		Viewer.press("on_start_vr");
		Assert.True(Viewer.in_scene("elsator_next_simple"));
		Assert.True(Viewer.until(() => texture("background_image") == "images_Intr0Back6" && texture(twin) == image), texture(twin));
		Assert.False(shown(hidden));
		Viewer.press("on_gyro_off");
		Assert.Equal(VRUtils.VRHeadTrakingMode.Nothing, Core.get_instance().headtracking_mode);
		// Choosing a mode leaves the chooser: to 3 without dual view, or to 5, the ad, because
		// dual view skips the chooser.
		Assert.True(Viewer.until(() => template() == (dual_view ? 5 : 3)));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void with_a_download_slider_each_branding_goes_on_once_when_done_or_offline(bool offline)
	{
		start_second();
		EngineHost.set_offline(offline);
		var seen = record(slider: true);
		Viewer.press("on_start_vr");
		// Later scenes may follow, so only the first three are compared; a branding that went on
		// twice would show up among them.
		Assert.True(Viewer.until(() => seen.Count >= 3));
		Assert.Equal("elsator_next_simple:4,elsator_next_simple:3,builtin_advertisement_online:5", string.Join(",", seen.Take(3)));
	}

	/// <summary>Skip-home mode up to the cinema showing the template media of the code entry.</summary>
	static void to_code_entry()
	{
		start_second(skip_home: true);
		Viewer.press("on_start_vr");
		Assert.True(Viewer.in_scene("cinema_1", slow), Application.loadedLevelName);
		Assert.True(Viewer.until(() => shown("canvas_auth(Clone)"), slow));
		Viewer.frames(1);
		Assert.Equal("template_media", ElsatorMedia.active_media._id);
	}

	/// <summary>On to the grid, with the project's media cut to count.</summary>
	static void to_grid(int count = 10)
	{
		to_code_entry();
		// The project has ten media. RemoveRange(count, 10 - count) keeps the first count, e.g.
		// count 9 drops only the tenth.
		DataManager.get_instance().medias.RemoveRange(count, 10 - count);
		Viewer.press("on_input_done");
		Assert.True(Viewer.until(() => shown("canvas_grid(Clone)") && !shown("canvas_auth(Clone)"), slow));
		Viewer.frames(1);
		Assert.Equal(6, template());
	}

	[Fact]
	public void skip_home_shows_the_grid_in_the_cinema_and_an_item_starts_its_media()
	{
		to_grid();
		// A page holds nine items, so "Scene 10" is on the second page.
		Assert.Equal("Scene 1,Scene 2,Scene 3,Scene 4,Scene 5,Scene 6,Scene 7,Scene 8,Scene 9", captions());
		Viewer.press("on_focus_button_pressed#2");
		Assert.True(Viewer.until(() => ElsatorMedia.active_media._id == "media_2" && !shown("canvas_grid(Clone)")));
		Assert.Equal("cinema_1", Application.loadedLevelName);
	}

	[Theory]
	[InlineData(9)]
	[InlineData(10)]
	public void grid_pages_hide_previous_on_the_first_and_next_on_the_last(int count)
	{
		to_grid(count);
		Assert.Equal(9, captions().Split(',').Length);
		Assert.False(shown("on_page_previous"));
		Assert.Equal(count > 9, shown("on_page_next"));
		if (count == 9) return;
		Viewer.press("on_page_next");
		Viewer.frames(1);
		Assert.Equal("Scene 10", captions());
		Assert.False(shown("on_page_next"));
		Viewer.press("on_page_previous");
		Viewer.frames(1);
		Assert.Equal(9, captions().Split(',').Length);
		Assert.False(shown("on_page_previous"));
	}

	[Fact]
	public void the_code_entered_becomes_the_end_user_id_and_the_next_branding_follows()
	{
		to_code_entry();
		Viewer.press("on_input_4");
		Viewer.press("on_input_2");
		Viewer.press("on_input_done");
		Assert.True(Viewer.until(() => shown("canvas_grid(Clone)")));
		Viewer.press("on_focus_button_pressed");
		Assert.True(Viewer.until(() => Viewer.received("/logging").Any(r => r.body.Contains("\"enduser_id\":\"42\""))));
	}

	[Theory]
	[InlineData("on_input_1 on_input_10 on_input_10", "")]
	[InlineData("on_input_4 on_input_2 on_input_10 on_input_7", "47")]
	[InlineData("on_input_0 on_input_9", "09")]
	public void code_entry_edits_and_the_placeholder_shows_only_while_empty(string presses, string code)
	{
		to_code_entry();
		Assert.Equal("Enter the code on your ticket", Viewer.find<Text>("placeholder_text").text);
		foreach (string button in presses.Split(' ')) Viewer.press(button);
		Viewer.frames(1);
		Assert.Equal(code, Viewer.find<Text>("input_text").text);
		Assert.Equal(code == "", Viewer.find<Text>("placeholder_text").enabled);
		// Nothing may be printed as an exception, including on a removal from an empty code.
		Assert.DoesNotContain("Exception", printed.ToString());
	}

	/// <summary>
	/// The image_url keeps "{{base_url}}" because the server replaces it when it serves JSON files.
	/// </summary>
	static void serve_ad(string key = "com.elravex.elsator", bool enabled = true, bool verify = false, string url = "https://example.com/offer") =>
		File.WriteAllText(ads_file, "{\"advertisements\": [{\"ad_key\": \"" + key + "\", \"enabled\": " + enabled.ToString().ToLower() + ", \"url\": \"" + url +
			"\", \"safe_url\": \"https://example.com/safe\", \"verify_url\": " + verify.ToString().ToLower() + ", \"image_url\": \"{{base_url}}/content/ads/Sm4mPle0XyAdBanner08_banner.png\"," +
			" \"duration_ms\": 2000, \"pre_message\": \"\", \"start_message\": \"Skip\", \"text_message\": \"Skip in \", \"next_message\": \"Loading...\", \"auto_transition\": false}]}");

	static Text skip_text => Viewer.find<Text>("time_to_skip_text");

	[Fact]
	public void online_ad_counts_down_offers_skip_and_goes_on()
	{
		serve_ad();
		start_second();
		SceneManager.LoadScene("builtin_advertisement_online");
		// With duration_ms 2000 the countdown passes "1 seconds" before "Skip" and on_next appear.
		Assert.True(Viewer.until(() => skip_text?.text == "Skip in 1 seconds"));
		Assert.False(shown("on_next"));
		Assert.True(Viewer.until(() => skip_text.text == "Skip" && shown("on_next")));
		Assert.Equal("Sm4mPle0XyAdBanner08_banner", texture("on_advertisement_click"));
		Viewer.press("on_advertisement_click");
		Assert.Contains("OpenURL: https://example.com/offer", printed.ToString());
		Viewer.press("on_next");
		Assert.True(Viewer.in_scene("cinema_1"), Application.loadedLevelName);
		// The ad list is fetched once for the whole screen.
		Assert.Single(Viewer.received("/ads"));
	}

	[Theory]
	[InlineData("/ads", "{{base_url}}/ads")]
	[InlineData("/no_such_offer", "https://example.com/safe")]
	public void a_checked_ad_url_that_fails_gives_way_to_the_safe_url(string path, string opened)
	{
		// With verify_url set, the URL is requested first. "/ads" answers 200, so it is opened;
		// "/no_such_offer" answers 404, so safe_url is opened.
		serve_ad(verify: true, url: "{{base_url}}" + path);
		start_second();
		SceneManager.LoadScene("builtin_advertisement_online");
		Assert.True(Viewer.until(() => skip_text?.text.StartsWith("Skip") == true));
		Viewer.press("on_advertisement_click");
		Assert.Contains("OpenURL: " + opened.Replace("{{base_url}}", Viewer.base_url), printed.ToString());
	}

	[Theory]
	[InlineData("builtin_advertisement_online", "com.elravex.other", true, false, "cinema_1")]
	[InlineData("builtin_advertisement_online", "com.elravex.elsator", false, false, "cinema_1")]
	[InlineData("builtin_advertisement_online", "com.elravex.elsator", true, true, "cinema_1")]
	[InlineData("builtin_advertisement", "", true, true, "elsator_home")]
	public void an_ad_missing_disabled_or_offline_goes_on_at_once(string scene, string key, bool enabled, bool offline, string next)
	{
		serve_ad(key, enabled);
		start_second();
		EngineHost.set_offline(offline);
		var seen = record();
		SceneManager.LoadScene(scene);
		Assert.True(Viewer.until(() => seen.Count == 2, 3000), string.Join(",", seen));
		// seen[0] is the ad scene itself, and seen[1] is where it went.
		Assert.Equal(next, seen[1].Split(':')[0]);
		// A skipped ad never requests its banner.
		Assert.Empty(Viewer.received("/content/ads/Sm4mPle0XyAdBanner08_banner.png"));
	}

	[Fact]
	public void a_missing_ad_goes_on_once_where_the_screen_stays()
	{
		serve_ad("com.elravex.other");
		start_second();
		// The screen goes on by an event, so it stays while that event's handler works.
		EngineHost.scene_builder = name =>
		{
			Scenes.build(name);
			var ad = UnityEngine.Object.FindObjectOfType<builtin_advertisement_online>();
			if (ad != null) (ad.on_next_level_name, ad.on_next_event_name) = ("", "ad_over");
		};
		int over = 0;
		EventManager.get_instance().add_callback("ad_over", d => over++);
		SceneManager.LoadScene("builtin_advertisement_online");
		Assert.True(Viewer.until(() => over > 0, 3000));
		// Ten more frames show that the ad, which stays on screen, does not fire its event a
		// second time.
		Viewer.frames(10);
		Assert.Equal(1, over);
	}

	[Fact]
	public void a_branding_opens_before_any_media_is_active()
	{
		start_second();
		Assert.Null(ElsatorMedia.active_media);
		DataManager.get_instance().before_brandings.First().navigate();
		Assert.True(Viewer.in_scene("elsator_next_simple"), Application.loadedLevelName);
	}

	[Fact]
	public void builtin_ad_checks_its_url_counts_down_and_goes_on_by_itself()
	{
		start_second();
		SceneManager.LoadScene("builtin_advertisement");
		Assert.True(Viewer.until(() => Application.loadedLevelName == "builtin_advertisement"));
		var ad = Viewer.find<builtin_advertisement>("builtin_advertisement");
		// These are set after the scene loads. "/no_such_offer" answers 404, so the click opens
		// safe_url.
		ad.url = Viewer.base_url + "/no_such_offer";
		ad.safe_url = Viewer.base_url + "/safe";
		ad.duration_ms = 2000;
		Assert.True(Viewer.until(() => skip_text.text == "Sponsor advertisement: You can skip this ad in 1 seconds"));
		Viewer.press("on_advertisement_click");
		Assert.Contains("OpenURL: " + Viewer.base_url + "/safe", printed.ToString());
		// The ad goes on to home by itself, without on_next.
		Assert.True(Viewer.in_scene("elsator_home"), Application.loadedLevelName);
		// The URL is checked once, not on every click.
		Assert.Single(Viewer.received("/no_such_offer"));
	}
}
