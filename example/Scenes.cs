using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Builds a scene's objects when it loads: the view Scenes/NAME.json, else an object NAME carrying the
/// game's MonoBehaviour NAME (a screen that needs nothing else).
/// </summary>
public static class Scenes
{
	public static string folder = Path.Combine(AppContext.BaseDirectory, "Scenes");

	public static void build(string name)
	{
		string file = Path.Combine(folder, name + ".json");
		Type script = typeof(parse_base).Assembly.GetType(name);
		if (File.Exists(file)) EngineHost.build_view_file(file);
		else if (script != null && typeof(MonoBehaviour).IsAssignableFrom(script)) new GameObject(name).AddComponent(script);
		else Debug.Log("Scene '" + name + "' couldn't be loaded: it is not a scene of this example.");
	}
}
