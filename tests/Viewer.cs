// Test helper: runs the game as the example host does (its scene builder, real frames) against an
// in-process server stand-in serving a copy of the sample project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Viewer
{
	public static readonly string base_url;
	public static readonly string data_folder;
	static readonly Dictionary<FieldInfo, object> statics = new Dictionary<FieldInfo, object>();

	static Viewer()
	{
		string root = Path.Combine(Path.GetTempPath(), "viewer-tests", Guid.NewGuid().ToString("N"));
		data_folder = Path.Combine(root, "data");
		copy(Path.Combine(AppContext.BaseDirectory, "data"), data_folder);
		base_url = Server.start(0, data_folder);
		// The game's static state as it is before anything runs, restored before each test.
		foreach (Type t in typeof(Core).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral && !f.IsInitOnly))
				statics[f] = copy(f.GetValue(null));
		}
	}

	static void copy(string from, string to)
	{
		Directory.CreateDirectory(to);
		foreach (string d in Directory.GetDirectories(from, "*", SearchOption.AllDirectories)) Directory.CreateDirectory(d.Replace(from, to));
		foreach (string f in Directory.GetFiles(from, "*", SearchOption.AllDirectories)) File.Copy(f, f.Replace(from, to), true);
	}

	/// <summary>Collections are copied, so what a test adds to them is gone for the next.</summary>
	static object copy(object value)
	{
		if (value is Array array) return array.Clone();
		if (!(value is IList || value is IDictionary)) return value;
		object copied = Activator.CreateInstance(value.GetType());
		if (value is IList list) foreach (object item in list) ((IList)copied).Add(item);
		else foreach (DictionaryEntry item in (IDictionary)value) ((IDictionary)copied).Add(item.Key, item.Value);
		return copied;
	}

	/// <summary>
	/// A fresh engine and game (the run folder kept when given, as a device keeps its data between
	/// starts), Core pointed at the server stand-in, then the first scene as the host loads it.
	/// </summary>
	public static string start(Action<Core> configure = null, string run_folder = null, bool offline = false)
	{
		EngineHost.reset();
		foreach (var item in statics) item.Key.SetValue(null, copy(item.Value));
		EngineHost.run_folder = run_folder ?? Path.Combine(Path.GetTempPath(), "viewer-tests", Guid.NewGuid().ToString("N"));
		EngineHost.scene_builder = Scenes.build;
		EngineHost.set_offline(offline);
		// What an earlier test received or queued (remote instructions) is not this one's.
		lock (Server.sync) { Server.requests.Clear(); Server.instructions.Clear(); }
		Core core = Core.get_instance();
		core.api_endpoint = base_url + "/";
		core.cdn_url = base_url;
		core.analytics_url = base_url + "/analytics";
		core.storage_url = base_url + "/storage";
		core.ad_list_url = base_url + "/ads";
		core.parse_server_url = base_url + "/parse/";
		configure?.Invoke(core);
		SceneManager.LoadScene(parse_base.parse_init_level_name);
		EngineHost.step();
		return EngineHost.run_folder;
	}

	/// <summary>Runs frames (about 60 a second, the code's timers use the wall clock) until done or timeout.</summary>
	public static bool until(Func<bool> done, int timeout_ms = 10000)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		while (!done())
		{
			if (clock.ElapsedMilliseconds > timeout_ms) return false;
			EngineHost.step();
			Thread.Sleep(15);
		}
		return true;
	}

	public static void frames(int count) => until(() => count-- <= 0, int.MaxValue);

	/// <summary>Waits for the scene, then one frame so that its scripts have started.</summary>
	public static bool in_scene(string name, int timeout_ms = 10000)
	{
		bool arrived = until(() => Application.loadedLevelName == name, timeout_ms);
		EngineHost.step();
		return arrived;
	}

	public static void press(string name) { Assert.True(EngineHost.press(name), "nothing to press named " + name); EngineHost.step(); }

	/// <summary>
	/// Starts (as start does) and comes to the home screen, home_scene: accepting the start-up network dialog on the way,
	/// at_dialog run there before the press; with dialog false, on a run folder whose earlier start accepted it, none shows.
	/// Returns the run folder.
	/// </summary>
	public static string home(Action<Core> configure = null, string run_folder = null, Action at_dialog = null, bool dialog = true, string home_scene = "elsator_home_list")
	{
		string run = start(configure, run_folder);
		if (dialog)
		{
			Assert.True(in_scene("elsator_next_dialog"), Application.loadedLevelName);
			at_dialog?.Invoke();
			press("on_network_on");
		}
		Assert.True(in_scene(home_scene), Application.loadedLevelName);
		return run;
	}

	/// <summary>From the home list, the n-th folder item (its first media) through the branding before the viewer (reached
	/// within timeout_ms, its files fetched) into the cinema.</summary>
	public static void open_folder(int n = 1, int timeout_ms = 10000)
	{
		press("on_folder_item#" + n);
		Assert.True(in_scene("elsator_next_simple", timeout_ms), Application.loadedLevelName);
		press("on_next");
		Assert.True(in_scene("cinema_1"), Application.loadedLevelName);
	}

	/// <summary>The markers of the media in view: its hotspots, links, actions and inputs.</summary>
	public static HotspotHolder[] markers() => UnityEngine.Object.FindObjectsOfType<HotspotHolder>();

	static bool shows(HotspotHolder marker, string label) => marker != null && (marker.label.text == label || marker.name == label);

	/// <summary>The first marker showing label (or named so), null when none is active.</summary>
	public static GameObject marker(string label) => markers().FirstOrDefault(h => shows(h, label))?.gameObject;

	/// <summary>Presses the button (on_focus_button_pressed) of the marker showing label (or named so), once it is there.</summary>
	public static void press_marker(string label)
	{
		int n = 0;
		Assert.True(until(() => (n = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == "on_focus_button_pressed").ToList()
			.FindIndex(b => shows(b.parent?.GetComponent<HotspotHolder>(), label)) + 1) > 0), "no marker " + label);
		press("on_focus_button_pressed#" + n);
	}

	public static T find<T>(string name) where T : Component => GameObject.Find(name)?.GetComponent<T>();

	public static List<ServerRequest> received(string path) { lock (Server.sync) return Server.requests.Where(r => r.path == path).ToList(); }
}
