/*
 * Checks what the logging and analytics code sends to the server Viewer runs: log batches posted
 * to /logging, page hits on /analytics/google and /analytics/adobe, remote instructions polled
 * from /remote, vision grid events and head-tracking uploads. The static helpers read
 * Viewer.received and parse each body as JSON or each query string as a page hit, so assertions
 * work on the server's record of requests. Each test first reaches the home list and usually the
 * cinema, then waits with Viewer.until, because sending happens on later frames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class LoggingTests
{
	/// <summary>
	/// Each /logging request body is one batch.
	/// </summary>
	static List<JsonNode> batches() => Viewer.received("/logging").Select(r => JsonNode.Parse(r.body)).ToList();
	/// <summary>
	/// Every batch holds a log_list array, and each entry's data object is one event, kept in batch
	/// then list order.
	/// </summary>
	static List<JsonNode> events() => batches().SelectMany(b => b["log_list"].AsArray()).Select(l => l["data"]).ToList();
	/// <summary>
	/// Each hit becomes page|screen_name; with no screen_name the second part is empty, as in
	/// start_viewer|.
	/// </summary>
	static List<string> pages(string kind) => Viewer.received("/analytics/" + kind).Select(r => System.Web.HttpUtility.ParseQueryString(r.query))
		.Select(q => q["page"] + "|" + q["screen_name"]).ToList();

	/// <summary>
	/// The server holds each queued instruction for the game's /remote poll, and .Result blocks
	/// until the post is accepted.
	/// </summary>
	static void queue(string json) => new HttpClient().PostAsync(Viewer.base_url + "/remote/queue", new StringContent(json)).Result.EnsureSuccessStatusCode();

	[Fact]
	public void listed_events_after_start_are_posted_in_batches_with_the_viewing_ids()
	{
		// Executed before the viewer starts: not stored.
		Viewer.home(at_dialog: () => EventManager.get_instance().execute("scene_shown", new LoggingManager.LogData("scene_shown", DataManager.get_instance().medias.First(m => m._id == "media_clip"))));
		Viewer.open_folder();
		// A listed event without LogData is not stored.
		EventManager.get_instance().execute("scene_shown");
		Viewer.press_marker("Info");
		Viewer.press_marker("Garden");
		Assert.True(Viewer.until(() => ElsatorMedia.active_media._id == "media_garden"));
		Viewer.press_marker("FocusButtonElsatorInput(Clone)");
		// Turning to yaw 90 produces a vision_grid_changed event; the wait also needs the
		// input_selected page hit.
		EngineHost.look(90, 0);
		Assert.True(Viewer.until(() => events().Any(e => (string)e["event_type"] == "vision_grid_changed") && pages("google").Contains("input_selected|")),
			string.Join(",", events().Select(e => e["event_type"])));

		var logged = events().Select(e => e["event_type"] + ":" + e["scene_id"] + ":" + e["marker_id"]).ToList();
		// The lobby's scene_shown is left out of the comparison, and the remaining events must
		// come in exactly this order. marker_id is empty where no marker took part.
		Assert.Equal(new[] { "start_viewer:media_lobby:", "hotspot_selected:media_lobby:hotspot_info", "link_selected:media_lobby:link_garden", "scene_shown:media_garden:", "vision_grid_changed:media_garden:" },
			logged.Where(l => l != "scene_shown:media_lobby:"));
		// Executed but not in the list: on_focus_button_pressed and input_selected reach analytics, not the log.
		Assert.Contains("on_focus_button_pressed|", pages("google"));
		// Every batch carries the package hash and the user id. Its viewing_id is the package
		// hash, an underscore and partial_viewing_id.
		Assert.All(batches(), b =>
		{
			Assert.Equal("sample_package", (string)b["package_hash"]);
			Assert.Equal("sample_package_" + b["partial_viewing_id"], (string)b["viewing_id"]);
			Assert.Equal("sample_user", (string)b["user_id"]);
		});
		// A single distinct viewing_id means that all batches of the run share one viewing.
		Assert.Single(batches().Select(b => (string)b["viewing_id"]).Distinct());
	}

	[Fact]
	public void a_queued_instruction_is_taken_by_the_fifth_submit_and_applied_once()
	{
		Exception fault = null;
		// Keeps the first unobserved task exception whose stack passes through LoggingManager. The
		// GC calls at the end run pending finalizers so that such an exception is reported before
		// the null check.
		TaskScheduler.UnobservedTaskException += (s, e) => fault ??= e.Exception.InnerExceptions.FirstOrDefault(x => x.StackTrace?.Contains("LoggingManager") == true);
		Viewer.home();
		Viewer.open_folder();
		var shown = DateTime.Now;
		// Both instructions carry the _id once; only the first, the change to media_garden, is
		// expected to take effect.
		queue("{\"_id\":\"once\",\"code\":\"change_scene\",\"media\":\"media_garden\"}");
		queue("{\"_id\":\"once\",\"code\":\"change_scene\",\"media\":\"media_clip\"}");
		Assert.True(Viewer.until(() => Viewer.received("/remote").Count == 1, 15000));
		// One submit a second, the instruction poll every fifth.
		Assert.InRange((DateTime.Now - shown).TotalMilliseconds, 4000, 9000);
		// The poll body names the package.
		Assert.Equal("sample_package", (string)JsonNode.Parse(Viewer.received("/remote")[0].body)["package_hash"]);
		Assert.True(Viewer.until(() => ElsatorMedia.active_media._id == "media_garden", 3000));

		// The second poll hands out the same instruction again: not applied.
		Assert.True(Viewer.until(() => Viewer.received("/remote").Count == 2, 15000));
		// Thirty frames give the repeated instruction time to act, yet the media must still be the
		// garden.
		Viewer.frames(30);
		Assert.Equal("media_garden", ElsatorMedia.active_media._id);
		GC.Collect();
		GC.WaitForPendingFinalizers();
		Assert.Null(fault);
	}

	[Fact]
	public void turning_the_head_logs_each_30_degree_cell_once()
	{
		Viewer.home();
		Viewer.open_folder();
		// yaw logged as 90 - heading, pitch as 90 * forward.y; each rounded to the nearest 30, a negative yaw wrapped.
		foreach (var (yaw, pitch) in new[] { (46f, 0f), (47f, 0f), (44f, 0f), (120f, 0f), (0f, 29f), (0f, 31f), (0f, -31f) })
		{
			EngineHost.look(yaw, pitch);
			Viewer.frames(2);
		}
		// A media change turns the root to the heading (90): the grid is then measured against the media's front.
		EngineHost.look(90, 0);
		Viewer.frames(2);
		Viewer.press_marker("Garden");
		Assert.True(Viewer.until(() => ElsatorMedia.active_media._id == "media_garden"));
		Viewer.frames(2);
		EngineHost.look(90, -40);
		Viewer.frames(2);
		// Traced: heading 46 gives 90-46=44, nearest 30 gives y30. Heading 47 gives 43, the same
		// cell, so nothing is logged. Heading 120 gives -30, wrapped to y330. Pitch 29 gives
		// 90*sin 29° ≈ 43.6, so x30, and pitch 31 gives ≈ 46.4, so x60. Heading 90 gives x0_y0.
		// After the media change the same heading reads y90, and pitch -40 gives ≈ -57.9, so x-60.
		var expected = new[] { "x0_y30", "x0_y60", "x0_y330", "x30_y90", "x60_y90", "x-60_y90", "x0_y0", "x0_y90", "x-60_y90" };
		Func<List<string>> keys = () => events().Where(e => (string)e["event_type"] == "vision_grid_changed").Select(e => (string)e["vision"]["key"]).ToList();
		// Waits for at least nine keys, then requires exactly this list, so a cell logged twice
		// fails.
		Assert.True(Viewer.until(() => keys().Count >= expected.Length, 5000), string.Join(",", keys()));
		Assert.Equal(expected, keys());
	}

	[Fact]
	public void with_the_heatmap_on_leaving_a_media_writes_and_uploads_its_head_samples()
	{
		Viewer.home();
		Viewer.open_folder();
		Viewer.press_marker("Garden");
		Assert.True(Viewer.until(() => ElsatorMedia.active_media._id == "media_garden"));
		EngineHost.look(90, 0);
		// With a condition that is never true, this only runs frames for about 1.2 s of wall-clock
		// time, enough for more than one head sample.
		Viewer.until(() => false, 1200);
		// The samples drawn as white points on black.
		byte[] png = Log.loggin_generate().EncodeToPNG(), pixels = new byte[128 * (256 * 4 + 1)];
		new ZLibStream(new MemoryStream(png, 41, png.Length - 41), CompressionMode.Decompress).ReadExactly(pixels);
		// At least one pixel must have a red channel of 255, that is, a white sample point.
		Assert.Contains(pixels.Chunk(256 * 4 + 1).SelectMany(row => row.Skip(1).Chunk(4)), p => p[0] == 255);

		Viewer.press_marker("Clip");
		// Reads the PUT for the garden log under the same lock that Viewer.received uses.
		Func<ServerRequest> put = () => { lock (Server.sync) return Server.requests.FirstOrDefault(r => r.method == "PUT" && r.path.Contains("_media_garden_")); };
		Assert.True(Viewer.until(() => put() != null, 10000));
		// Leaving the garden for the clip writes the garden's log; the file is chosen by its media
		// field.
		string file = Directory.GetFiles(Application.persistentDataPath, "head_tracking_log_*.txt").Single(f => File.ReadAllText(f).Contains("\"media\":\"media_garden\""));
		var log = JsonNode.Parse(File.ReadAllText(file));
		var t = log["samples"].AsArray().Select(s => (int)s["t"]).ToList();
		Assert.True(t.Count >= 2, File.ReadAllText(file));
		// Consecutive sample times must lie at least 500 apart.
		Assert.All(t.Zip(t.Skip(1)), p => Assert.True(p.Second - p.First >= 500));
		Assert.Equal("media_garden", (string)log["media"]);

		var now = DateTime.UtcNow;
		string name = Path.GetFileName(file).Replace("head_tracking_log_", "").Replace(".txt", "");
		Assert.Equal("/storage/head-tracking/" + now.ToString("yyyyMM") + "/" + now.ToString("dd") + "/sample_user/sample/" + name + "_media_garden_" + SystemInfo.deviceUniqueIdentifier + ".txt", put().path);
		Assert.Equal(File.ReadAllText(file), put().body);
	}

	[Fact]
	public void executed_events_and_branded_pages_reach_google_and_adobe_analytics()
	{
		Viewer.home();
		Viewer.open_folder();
		Viewer.press_marker("Info");
		// on_file_object is executed with a null argument; its page must not reach google.
		EventManager.get_instance().execute("on_file_object", null);
		ApiAnalytics.Log();
		Assert.True(Viewer.until(() => Viewer.received("/analytics/activity").Count == 1 && pages("google").Contains("hotspot_selected|")));
		Viewer.frames(10);

		var google = pages("google");
		Assert.Contains("on_network_on|", google);
		Assert.Contains("start_viewer|", google);
		// Branded pages pair the page with the tour name as screen_name, for both google and
		// adobe.
		Assert.Contains("lobby|Sample Tour", google);
		Assert.Contains("lobby|Sample Tour", pages("adobe"));
		// UIEventListener's on_network_on_start and the finder's on_file_object are left out.
		Assert.DoesNotContain(google, p => p.Contains("_start|") || p.StartsWith("on_file_object|"));
		var activity = JsonNode.Parse(Viewer.received("/analytics/activity")[0].body);
		Assert.Equal(SystemInfo.deviceUniqueIdentifier, (string)activity["uuid"]);
		// The activity date must equal today's UTC date formatted as yyyyMMdd.
		Assert.Equal(DateTime.UtcNow.ToString("yyyyMMdd"), (string)activity["date"]);
	}
}
