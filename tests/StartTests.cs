/*
 * Covers start-up: loading the bundle online or from the run folder's cache, falling back to
 * built-in tables, reading stored settings, linking bundle lists into DataManager objects, home
 * screen variants, and JsonFill's handling of mistyped JSON. bundle copies the sample bundle from
 * the folder Viewer serves and lets a test edit its data object. It saves the result under a new
 * hash, so pointing Core.bundle_hash at that hash makes the server return the edited copy. list,
 * item and add are edits on named arrays in that object, and folder_names reads the name_text of
 * each child of Contents.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using simple_json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
	/// <summary>The sample bundle, changed by edit, served under its own hash.</summary>
	static string bundle(string hash, Action<JsonObject> edit)
	{
		// Only _id changes besides the edit, so the saved bundle names itself by the new hash.
		JsonObject b = JsonNode.Parse(File.ReadAllText(Path.Combine(Viewer.data_folder, "bundles", "sample_bundle.json"))).AsObject();
		b["_id"] = hash;
		edit(b["data"].AsObject());
		File.WriteAllText(Path.Combine(Viewer.data_folder, "bundles", hash + ".json"), b.ToJsonString());
		return hash;
	}

	static JsonArray list(JsonObject data, string name) => data[name].AsArray();
	/// <summary>
	/// First throws when no entry has the id, so a misspelt id fails the test during setup.
	/// </summary>
	static JsonObject item(JsonObject data, string name, string id) => list(data, name).First(i => (string)i["_id"] == id).AsObject();
	static void add(JsonObject data, string name, string json) => list(data, name).Add(JsonNode.Parse(json));

	/// <summary>
	/// An empty name is a folder item not yet filled, which is why the tests wait until every name
	/// is non-empty.
	/// </summary>
	static string[] folder_names() => GameObject.Find("Contents").transform.Cast<Transform>().Select(t => t.Find("name_text").GetComponent<Text>().text).ToArray();

	[Fact]
	public void a_colour_reads_alike_where_the_device_writes_decimals_with_a_comma()
	{
		var culture = System.Globalization.CultureInfo.CurrentCulture;
		// German writes decimals with a comma, and the rgba alpha 0.5 must still read as 0.5. The
		// culture is restored in finally.
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		try { Assert.Equal(0.5f, new ElsatorHotspotReader().text_to_color("rgba(255,128,0,0.5)").a); }
		finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
	}

	[Fact]
	public void online_start_caches_the_bundle_lists_the_folders_in_order_and_a_folder_starts_its_first_media()
	{
		// The folders listed against their order.
		string hash = bundle("folders_reversed", d => { JsonNode first = list(d, "folders")[0]; list(d, "folders").RemoveAt(0); list(d, "folders").Add(first); });
		string run = Viewer.home(c => c.bundle_hash = hash);
		// One request each for the bundle and the app config, and the bundle text cached in the
		// run folder's persistent/bundle.txt.
		Assert.Single(Viewer.received("/bundles/" + hash));
		Assert.Single(Viewer.received("/api/platform/app_config"));
		Assert.Contains("\"folders_reversed\"", File.ReadAllText(Path.Combine(run, "persistent", "bundle.txt")));
		Viewer.until(() => folder_names().All(n => n != ""));
		Assert.Equal(new[] { "Tour", "Video" }, folder_names().Take(2));
		Assert.True(Viewer.until(() => GameObject.Find("Contents").GetComponentsInChildren<RawImage>().All(r => r.texture != null)));

		// on_folder_item#2 is the second folder, Video, whose first media is media_clip.
		Viewer.press("on_folder_item#2");
		// Its files fetched, then the branding before the viewer (level 50, the intro).
		Assert.True(Viewer.in_scene("elsator_next_simple", 20000), Application.loadedLevelName);
		Assert.Equal("media_clip", ElsatorMedia.active_media._id);
		Viewer.press("on_next");
		Assert.True(Viewer.in_scene("cinema_1"), Application.loadedLevelName);
	}

	[Theory]
	[InlineData(true, "sample_bundle")]
	[InlineData(false, "missing_bundle")] // the server has no such bundle
	public void without_the_bundle_the_start_uses_the_cache_of_the_last_online_start_or_else_the_built_in_tables(bool offline, string hash)
	{
		// Offline, no bundle request is made. Online, the request is made but the server has no
		// such bundle. Either way, a fresh run folder has no cache, so start goes offline with no
		// medias and only the built-in sample_task.
		Viewer.start(c => c.bundle_hash = hash, offline: offline);
		Assert.True(Viewer.in_scene("elsator_home"), Application.loadedLevelName);
		Assert.True(Core.get_instance().is_offline());
		Assert.Equal(offline ? 0 : 1, Viewer.received("/bundles/" + hash).Count);
		Assert.Empty(DataManager.get_instance().medias);
		Assert.Equal("sample_task", DataManager.get_instance().tasks.Single()._id);

		// The files that start fetched are shown from the cache, the device offline too.
		string run = Viewer.home();
		Viewer.open_folder();
		// With the cached run folder, the same hash and offline flag now open the list home, with
		// thumbnails and the intro background from the cache.
		Viewer.start(c => c.bundle_hash = hash, run, offline);
		Assert.True(Viewer.in_scene("elsator_home_list"), Application.loadedLevelName);
		Viewer.until(() => folder_names().All(n => n != ""));
		Assert.Equal(new[] { "Tour", "Video" }, folder_names().Take(2));
		RawImage thumbnail = GameObject.Find("Contents").GetComponentInChildren<RawImage>();
		Assert.True(Viewer.until(() => thumbnail.texture != null), "no cached thumbnail");
		Assert.Equal("images_F0lderTour", thumbnail.texture.name);
		Viewer.press("on_folder_item#1");
		Assert.True(Viewer.in_scene("elsator_next_simple"), Application.loadedLevelName);
		Assert.True(Viewer.until(() => Viewer.find<RawImage>("background_image").texture != null), "no cached intro background");
	}

	[Fact]
	public void the_plain_home_starts_the_first_media_on_start_vr()
	{
		// Home template level 8 selects the plain elsator_home, where on_start_vr starts the first
		// media, media_lobby.
		string hash = bundle("home_8", d => item(d, "brandings", "branding_home")["template_level_id"] = 8);
		Viewer.home(c => c.bundle_hash = hash, home_scene: "elsator_home");
		Viewer.press("on_start_vr");
		Assert.Equal("media_lobby", ElsatorMedia.active_media._id);
		Assert.True(Viewer.in_scene("elsator_next_simple", 20000), Application.loadedLevelName);
	}

	[Fact]
	public void home_2_shows_its_tagged_images_and_their_faded_off_twins_and_opens_the_about_url()
	{
		string hash = bundle("home_2", d => {
			item(d, "brandings", "branding_home")["template_level_id"] = 2;
			// Level 410 points at file_lobby for the background image and its faded copy, and
			// level 81 carries the about URL as its text.
			add(d, "brandings", "{\"_id\": \"b_bg\", \"branding_level_id\": 410, \"parent\": \"\", \"file\": \"file_lobby\"}");
			add(d, "brandings", "{\"_id\": \"b_about\", \"branding_level_id\": 81, \"parent\": \"\", \"text\": \"https://example.com/about\"}");
		});
		Viewer.home(c => c.bundle_hash = hash, home_scene: "elsator_home_2");
		RawImage image = Viewer.find<RawImage>("background_image"), off = Viewer.find<RawImage>("background_image_off");
		Assert.True(Viewer.until(() => image.texture != null && off.texture != null));
		Assert.Equal("images_L0bbyPan01", image.texture.name);
		Assert.Equal(image.texture.name, off.texture.name);
		Assert.Equal(1f, image.color.a);
		// The faded copy shows the same texture at alpha 0.4, compared to three decimals.
		Assert.Equal(0.4f, off.color.a, 3);
		Assert.Null(Viewer.find<RawImage>("on_start_vr").texture); // level 411 has no branding

		TextWriter console = Console.Out;
		StringWriter printed = new StringWriter();
		// Output is captured because the engine host prints the opened URL as OpenURL:.
		Console.SetOut(printed);
		try { Viewer.press("on_branding_81"); } finally { Console.SetOut(console); }
		Assert.Contains("OpenURL: https://example.com/about", printed.ToString());
	}

	[Theory]
	[InlineData("{\"fov\": 70, \"headtracking_mode\": 1, \"use_sticky_screen\": true}", 70)]
	[InlineData("{\"fov\": ", 90)] // unreadable: the defaults, written again
	[InlineData(null, 90)]
	public void the_storable_settings_are_read_at_start(string stored, float fov)
	{
		// Each case uses a fresh run folder holding only persistent/Storable.txt, written when
		// stored is not null.
		string run = Path.Combine(Path.GetTempPath(), "viewer-tests", Guid.NewGuid().ToString("N")), file = Path.Combine(run, "persistent", "Storable.txt");
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		if (stored != null) File.WriteAllText(file, stored);
		Viewer.start(run_folder: run, offline: true);
		Assert.True(Viewer.in_scene("elsator_home"), Application.loadedLevelName);
		// fov 70 comes with sticky screen on and Rich tracking (headtracking_mode 1), while the
		// defaults, fov 90, have sticky off and Nothing.
		Assert.Equal(fov, Core.get_instance().fov);
		Assert.Equal(fov == 70, Core.get_instance().use_sticky_screen);
		Assert.Equal(fov == 70 ? VRUtils.VRHeadTrakingMode.Rich : VRUtils.VRHeadTrakingMode.Nothing, Core.get_instance().headtracking_mode);
		// The file is read back after start, so both kept values and rewritten defaults are
		// checked on disk.
		Assert.Equal(fov, JsonFill.create<CoreStorable>(File.ReadAllText(file)).fov);
	}

	[Theory]
	[InlineData(false, true)]
	[InlineData(true, false)]
	public void the_bundle_is_linked_into_the_content_the_screens_use(bool skip_home, bool home_links)
	{
		// media_nofile refers to file_none and must not be among the medias, and hotspot_map,
		// moved onto it, ends with a null media. Two renditions are added to file_lobby, and only
		// the 360_hd one stays on the lobby. It takes the media file's download flag although it
		// says false.
		string hash = bundle("linking", d => {
			add(d, "medias", "{\"_id\": \"media_nofile\", \"order\": 0, \"folder\": \"folder_tour\", \"file\": \"file_none\"}");
			item(d, "hotspots", "hotspot_map")["media"] = "media_nofile";
			add(d, "links", "{\"_id\": \"link_last\", \"type\": \"link\"}");
			// link_last gets the _id of the media with the highest order, and the assertions
			// expect the lobby as its destination.
			list(d, "links").Last()["media"] = (string)list(d, "medias").OrderBy(m => (int)m["order"]).Last()["_id"];
			add(d, "files", "{\"_id\": \"file_lobby_hd\", \"parent\": \"file_lobby\", \"rendition_id\": \"360_hd\", \"download\": false}");
			add(d, "files", "{\"_id\": \"file_lobby_flat\", \"parent\": \"file_lobby\", \"rendition_id\": \"flat\"}");
			item(d, "brandings", "branding_home_links")["enable"] = home_links;
			JsonObject home = item(d, "brandings", "branding_home");
			// With skip_home the before brandings are branding_home then b_auth. Without it they
			// are b_auth then branding_intro.
			home["template_level_id"] = 6;
			home["order"] = 5;
			add(d, "brandings", "{\"_id\": \"b_auth\", \"branding_level_id\": 50, \"template_level_id\": 7, \"parent\": \"\", \"order\": 0}");
			// b_colour, level 62 under branding_intro, must not appear among its children; only
			// branding_intro_background does.
			add(d, "brandings", "{\"_id\": \"b_colour\", \"branding_level_id\": 62, \"parent\": \"branding_intro\"}");
		});
		Viewer.start(c => { c.bundle_hash = hash; c.skip_home = skip_home; });
		DataManager data = DataManager.get_instance();
		Assert.True(Viewer.until(() => data.initialized));
		ElsatorMedia lobby = data.medias.Single(m => m._id == "media_lobby"), garden = data.medias.Single(m => m._id == "media_garden"), clip = data.medias.Single(m => m._id == "media_clip");

		Assert.DoesNotContain(data.medias, m => m._id == "media_nofile");
		Assert.Equal("file_lobby", lobby.file._id);
		Assert.Same(lobby, data.hotspots.Single(h => h._id == "hotspot_info").media);
		Assert.Null(data.hotspots.Single(h => h._id == "hotspot_map").media);
		Assert.Same(lobby, data.questions.First(q => q._id == "question_begin").media);
		Assert.Same(garden, data.inputs.Single(i => i._id == "input_b").media);
		Assert.Equal("file_lobby_hd", lobby.renditions.Single()._id);
		Assert.True(lobby.renditions[0].download); // as the media's file
		Assert.Same(garden, data.links.Single(l => l._id == "link_garden").destination);
		Assert.Same(clip, data.links.Single(l => l._id == "link_next").destination);
		Assert.Same(lobby, data.links.Single(l => l._id == "link_last").destination);
		// Links with an empty _id are the home links, one per media in media order, present only
		// when branding_home_links is enabled.
		Assert.Equal(home_links ? data.medias : new System.Collections.Generic.List<ElsatorMedia>(), data.links.Where(l => l._id == string.Empty).Select(l => l.media));
		Assert.Equal(skip_home ? new[] { "branding_home", "b_auth" } : new[] { "b_auth", "branding_intro" }, data.before_brandings.Select(b => b._id));
		if (!skip_home) Assert.Equal("branding_intro_background", data.before_brandings[1].children.Single()._id);
	}

	[Theory]
	[InlineData("{\"file\": \"file_lobby\"}")] // an id for an object
	[InlineData("{\"label\": true}")]
	[InlineData("{\"order\": 1.5}")]
	[InlineData("{\"renditions\": [{\"_id\": \"f\"}, \"f2\"]}")]
	[InlineData("{\"label\": null, \"unknown\": {\"a\": 1}}")]
	public void json_fill_leaves_a_field_whose_value_does_not_fit_as_it_was(string json)
	{
		// Each case holds a value of the wrong JSON type or an unknown key. The serialized result
		// must equal a fresh ElsatorMedia, so an unfitting field keeps its default.
		Assert.Equal(JsonFill.instance_to_json_string(new ElsatorMedia()), JsonFill.instance_to_json_string(JsonFill.create<ElsatorMedia>(json)));
	}

	[Fact]
	public void json_fill_fills_a_typed_item_and_its_reader_twin_from_the_same_json()
	{
		// The same JSON fills both types. The media keeps timeout as none though the JSON gives
		// 10, while the reader holds file as the id string and timeout as 10.
		string json = "{\"_id\": \"m\", \"order\": 2, \"label\": \"L\", \"file\": \"file_x\", \"timeout\": 10, \"fill_back_color\": \"rgba(255,0,0,1)\"}";
		ElsatorMedia media = JsonFill.create<ElsatorMedia>(json);
		ElsatorMediaReader reader = JsonFill.create<ElsatorMediaReader>(json);
		Assert.Equal(("m", 2, "L", "none"), (media._id, media.order, media.label, media.timeout));
		Assert.Equal(("m", "file_x", 10, "rgba(255,0,0,1)"), (reader._id, reader.file, reader.timeout, reader.fill_back_color));
		// A list whose second element is a number gives null for the whole list, and truncated
		// JSON throws.
		Assert.Null(JsonFill.create<System.Collections.Generic.List<ElsatorMedia>>("[{\"_id\": \"a\"}, 3]"));
		Assert.ThrowsAny<Exception>(() => JsonFill.create<ElsatorMedia>("{\"_id\": "));
	}
}
