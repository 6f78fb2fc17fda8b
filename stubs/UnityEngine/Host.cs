// Part of the Unity engine stand-in: EngineHost, the host-facing API (frames, scenes, input, inspection).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
	/// <summary>Runs continuations posted from the main thread (await) during the next frame, as Unity's context does.</summary>
	sealed class MainContext : SynchronizationContext
	{
		readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
		public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
		internal void run()
		{
			int n = queue.Count;
			while (n-- > 0 && queue.TryDequeue(out var w))
				try { w.Item1(w.Item2); } catch (Exception e) { Debug.LogException(e); }
		}
	}

	public static class EngineHost
	{
		public static string resources_root = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static string run_folder = Path.GetFullPath("run");
		/// <summary>Called with the scene name when a scene loads, after the old scene's objects are gone.</summary>
		public static Action<string> scene_builder;
		internal static bool offline;
		static readonly MainContext context = new MainContext();

		public static void set_offline(bool value) => offline = value;

		/// <summary>Instantiates a view into the active scene and returns its root.</summary>
		public static GameObject build_view(string json) => View.build(json, null, false);
		public static GameObject build_view_file(string path) => View.build(File.ReadAllText(path), Path.GetFileName(path).Split('.')[0], false);

		/// <summary>One frame: pending Start, Update, coroutines and posted continuations, LateUpdate, OnGUI,
		/// end-of-frame destroys, then a pending scene load.</summary>
		public static void step()
		{
			if (SynchronizationContext.Current != context) SynchronizationContext.SetSynchronizationContext(context);
			Engine.frame(context.run);
		}

		/// <summary>The active objects named name (or matching the path "A/B"), the one the main camera faces most directly
		/// first; "name#N" is the N-th of them in hierarchy order.</summary>
		static List<GameObject> targets(string name)
		{
			int hash = name.LastIndexOf('#'), index = 0;
			if (hash > 0 && int.TryParse(name.Substring(hash + 1), out index)) name = name.Substring(0, hash);
			string[] parts = name.Split('/');
			var found = Engine.scene_objects(false).Where(g =>
			{
				Transform t = g.transform;
				for (int i = parts.Length - 1; i >= 0; i--, t = t.parent) if (t == null || t.gameObject.name != parts[i]) return false;
				return true;
			}).ToList();
			if (index > 0) return found.Skip(index - 1).Take(1).ToList();
			Camera cam = Camera.main;
			if (cam != null && found.Count > 1)
			{
				Vector3 eye = cam.transform.position, fwd = cam.transform.forward;
				found = found.OrderBy(g => Vector3.Angle(fwd, g.transform.position - eye)).ToList();
			}
			return found;
		}

		/// <summary>A pointer click on the active object name (to its IPointerClickHandlers, else the nearest parent
		/// that has some), or on a GUI button of that label drawn in the last pass. False when nothing took it.</summary>
		public static bool press(string name)
		{
			if (deliver(targets(name).FirstOrDefault())) return true;
			if (GUI.last.Any(l => l.button && l.text == name)) { GUI.clicked.Add(name); return true; }
			return false;
		}

		static bool deliver(GameObject go)
		{
			for (Transform t = go?.transform; t != null; t = t.parent)
			{
				var handlers = t.GetComponents<IPointerClickHandler>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToArray();
				if (handlers.Length == 0) continue;
				var e = new PointerEventData { position = new Vector2(Screen.width / 2f, Screen.height / 2f), pointerPress = t.gameObject };
				foreach (var h in handlers) h.OnPointerClick(e);
				return true;
			}
			return false;
		}

		/// <summary>A controller click at the gaze: finger/mouse button 0/"Fire1" down during the next frame only, and
		/// a pointer click on the collider the gaze hits (as the gaze pointer's input module sends it).</summary>
		public static void click()
		{
			Input.click();
			Camera cam = Camera.main;
			if (cam != null && Physics.Raycast(cam.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0f)), out RaycastHit hit)) deliver(hit.collider.gameObject);
		}
		/// <summary>Turns the main camera: yaw right, positive pitch up (world rotation Euler(-pitch, yaw, 0)).</summary>
		public static void look(float yaw, float pitch)
		{
			Camera cam = Camera.main;
			if (cam != null) cam.transform.rotation = Quaternion.Euler(-pitch, yaw, 0);
		}
		/// <summary>The finger (also mouse button 0) at screen pixel x, y, down or up.</summary>
		public static void pointer(float x, float y, bool down) => Input.pointer(x, y, down);

		/// <summary>Sets the text of the active InputField (firing onValueChanged, then onEndEdit) or Text named name.</summary>
		public static bool type(string name, string text)
		{
			var go = targets(name).FirstOrDefault();
			if (go == null) return false;
			var input = go.GetComponent<InputField>();
			if (input != null) { input.text = text; input.onEndEdit.Invoke(input.text); return true; }
			var label = go.GetComponent<Text>();
			if (label != null) label.text = text;
			return label != null;
		}

		public static void send(string name, string method, string arg)
		{
			var go = GameObject.Find(name);
			if (go == null) Debug.Log("SendMessage: object " + name + " not found!");
			else go.SendMessage(method, arg);
		}

		/// <summary>The active tree under name (or every root): indented names with their UI state, then the GUI of the last pass.</summary>
		public static string show(string name = null)
		{
			var sb = new StringBuilder();
			var tops = string.IsNullOrEmpty(name) ? Engine.roots.Where(r => r.active_self && Object.alive(r)).ToList() : targets(name).Take(1).ToList();
			foreach (var r in tops) dump(r, 0, sb);
			if (string.IsNullOrEmpty(name) && GUI.last.Count > 0)
				sb.Append("GUI: ").AppendLine(string.Join(" ", GUI.last.Select(l => l.button ? "[" + l.text + "]" : "\"" + l.text + "\"")));
			return sb.ToString();
		}

		static void dump(GameObject g, int depth, StringBuilder sb)
		{
			sb.Append(' ', depth * 2).Append(g.name);
			foreach (var c in g.components)
				switch (c)
				{
					case Text t: sb.Append(" text=\"").Append(t.text).Append('"'); break;
					case RawImage i: sb.Append(" texture=").Append(Object.alive(i.texture) ? i.texture.name : "none"); break;
					case Slider s: sb.Append(" slider=").Append(s.value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture)); break;
					case Toggle t: sb.Append(" toggle=").Append(t.isOn ? "on" : "off"); break;
					case InputField f: sb.Append(" input=\"").Append(f.text).Append('"'); break;
					case Button _: sb.Append(" [button]"); break;
					case Renderer m when m.enabled && m.material?.mainTexture != null: sb.Append(" material=").Append(m.material.mainTexture.name); break;
				}
			sb.AppendLine();
			foreach (var ch in g.transform.children) if (ch.gameObject.active_self) dump(ch.gameObject, depth + 1, sb);
		}

		/// <summary>Fresh engine state for tests: every object gone without callbacks, caches cleared, no scene, time 0.</summary>
		public static void reset()
		{
			foreach (var r in Engine.roots.ToArray()) Engine.destroy_now(r, false);
			Engine.roots.Clear();
			Engine.behaviours.Clear();
			Engine.coroutines.Clear();
			Engine.pending_destroy.Clear();
			Engine.pending_scene = null;
			Resources.clear();
			GUI.last.Clear();
			GUI.clicked.Clear();
			Input.pointer(0, 0, false);
			Input.end_frame();
			SceneManagement.SceneManager.active = "";
			Application.targetFrameRate = -1;
			VR.VRSettings.enabled = false;
			offline = false;
			Time.reset();
		}
	}
}
