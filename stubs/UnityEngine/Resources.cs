// Part of the Unity engine stand-in: Resources (files under EngineHost.resources_root) and prefab views.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine
{
	public static class Resources
	{
		internal static Dictionary<string, Object> cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static Dictionary<string, string> index;
		static string indexed_root;
		static readonly string[] kinds = { ".prefab.json", ".mat.json", ".shader.json", ".font.json" };

		/// <summary>Resource path (without extension, lower case) → file, built once per resources root.</summary>
		static Dictionary<string, string> files()
		{
			string root = Path.GetFullPath(EngineHost.resources_root);
			if (index != null && indexed_root == root) return index;
			index = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			indexed_root = root;
			if (!Directory.Exists(root)) return index;
			foreach (var f in Directory.GetFiles(root, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
			{
				string rel = Path.GetRelativePath(root, f).Replace('\\', '/');
				string kind = kinds.FirstOrDefault(k => rel.EndsWith(k, StringComparison.OrdinalIgnoreCase));
				string key = kind != null ? rel.Substring(0, rel.Length - kind.Length) : Path.ChangeExtension(rel, null);
				if (kind != null || !index.ContainsKey(key)) index[key] = f;
			}
			return index;
		}
		internal static void clear() { cache.Clear(); index = null; }

		/// <summary>The asset at path (cached like Unity's), or null when there is no such file.</summary>
		public static Object Load(string path)
		{
			if (path == null) return null;
			path = path.Replace('\\', '/').Trim('/');
			lock (cache)
			{
				if (cache.TryGetValue(path, out var o) && Object.alive(o)) return o;
				if (!files().TryGetValue(path, out string file)) return null;
				o = load_file(file);
				if (o != null) cache[path] = o;
				return o;
			}
		}
		public static T Load<T>(string path) where T : Object
		{
			Object o = Load(path);
			if (typeof(T) == typeof(Sprite) && o is Texture2D tex)
			{
				string key = path + "#sprite";
				lock (cache) { if (!cache.TryGetValue(key, out var s)) cache[key] = s = new Sprite { tex = tex, name = tex.name }; return (T)s; }
			}
			return o as T;
		}
		public static T[] FindObjectsOfTypeAll<T>() where T : Object => Engine.find_all<T>(true).ToArray();
		public static Object GetBuiltinResource(Type type, string path)
		{
			// Only Font is built here, named after the file name without its extension. Any other
			// type gives null, and that null is cached under the same key. Unity's
			// GetBuiltinResource also returns built-in meshes and other engine assets.
			lock (cache) { if (!cache.TryGetValue("builtin:" + path, out var o)) cache["builtin:" + path] = o = type == typeof(Font) ? new Font(Path.GetFileNameWithoutExtension(path)) : null; return o; }
		}

		static Object load_file(string file)
		{
			string fn = Path.GetFileName(file), lower = fn.ToLowerInvariant(), kind = kinds.FirstOrDefault(k => lower.EndsWith(k));
			string bare = kind != null ? fn.Substring(0, fn.Length - kind.Length) : Path.GetFileNameWithoutExtension(fn);
			if (lower.EndsWith(".prefab.json")) return View.build(File.ReadAllText(file), bare, true);
			if (lower.EndsWith(".mat.json"))
			{
				var j = JsonDocument.Parse(File.ReadAllText(file)).RootElement;
				var m = new Material { name = bare };
				if (j.TryGetProperty("shader", out var s)) m.shader = Shader.Find(s.GetString());
				if (j.TryGetProperty("color", out var c)) m.color = (Color)View.convert(c, typeof(Color), null);
				return m;
			}
			if (lower.EndsWith(".shader.json")) return new Shader { name = bare };
			if (lower.EndsWith(".font.json")) return new Font(bare);
			byte[] bytes = File.ReadAllBytes(file);
			switch (Path.GetExtension(lower))
			{
				// Only the image header is read, for width and height. The pixels are not decoded,
				// unlike Unity's imported textures, whose pixel data exists.
				case ".png": case ".jpg": case ".jpeg":
					var t = new Texture2D { name = bare };
					t.LoadImage(bytes);
					return t;
				case ".wav": case ".ogg": case ".mp3":
					return AudioClip.from_bytes(bare, bytes);
				default:
					// Every file with an extension not handled above loads as a TextAsset of its
					// bytes. Unity imports only known text and binary extensions as TextAsset.
					return new TextAsset { name = bare, data = bytes };
			}
		}
	}

	/// <summary>Builds a view (the prefab JSON of the brief) into GameObjects.</summary>
	internal static class View
	{
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		internal static GameObject build(string json, string default_name, bool asset)
		{
			var doc = JsonDocument.Parse(json);
			var pending = new List<(Component c, JsonElement j)>();
			GameObject root = make(doc.RootElement, default_name, pending);
			root.asset = true;
			foreach (var (c, j) in pending)
				foreach (var p in j.EnumerateObject())
					if (p.Name != "type") set(c, p.Name, p.Value, root);
			if (!asset) Engine.enter_scene(root);
			return root;
		}

		static GameObject make(JsonElement j, string default_name, List<(Component, JsonElement)> pending)
		{
			var go = new GameObject(j.TryGetProperty("name", out var n) ? n.GetString() : default_name ?? "View", false);
			go.asset = true;
			if (j.TryGetProperty("active", out var a)) go.active_self = a.GetBoolean();
			if (j.TryGetProperty("layer", out var l)) go.layer = l.GetInt32();
			if (j.TryGetProperty("tag", out var tg)) go.tag = tg.GetString();
			if (j.TryGetProperty("components", out var cs))
				foreach (var cj in cs.EnumerateArray())
				{
					string tn = cj.GetProperty("type").GetString();
					Type t = component_type(tn) ?? throw new ArgumentException("View component type not found: " + tn);
					Component c;
					if (t == typeof(Transform) || t == typeof(RectTransform)) c = go.AddComponent(t);
					else { c = (Component)Activator.CreateInstance(t, true); go.attach(c); }
					pending.Add((c, cj));
				}
			Transform tr = go.transform;
			if (j.TryGetProperty("position", out var p)) tr.lp = (Vector3)convert(p, typeof(Vector3), null);
			if (j.TryGetProperty("rotation", out var r)) tr.lr = Quaternion.Euler((Vector3)convert(r, typeof(Vector3), null));
			if (j.TryGetProperty("scale", out var s)) tr.ls = (Vector3)convert(s, typeof(Vector3), null);
			if (j.TryGetProperty("children", out var ch))
				foreach (var cj in ch.EnumerateArray()) make(cj, null, pending).transform.set_parent_raw(tr);
			return go;
		}

		/// <summary>A component type by simple name in the loaded assemblies (the engine's first).</summary>
		internal static Type component_type(string name)
		{
			lock (types)
			{
				if (types.TryGetValue(name, out var t)) return t;
				t = Android.find_type(a => a != typeof(Object).Assembly && !a.GetReferencedAssemblies().Any(r => r.Name == "UnityEngine") ? null
					: a.GetTypes().FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x)));
				if (t != null) types[name] = t;
				return t;
			}
		}

		static void set(object target, string key, JsonElement value, GameObject root)
		{
			Type t = target.GetType();
			const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			for (Type k = t; k != null; k = k.BaseType)
			{
				var f = k.GetField(key, all | BindingFlags.DeclaredOnly);
				if (f != null && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
				{
					if (typeof(UnityEventBase).IsAssignableFrom(f.FieldType))
					{
						if (f.GetValue(target) == null) f.SetValue(target, Activator.CreateInstance(f.FieldType));
						add_calls((UnityEventBase)f.GetValue(target), value, root);
					}
					else f.SetValue(target, convert(value, f.FieldType, root));
					return;
				}
				var p = k.GetProperty(key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
				if (p != null && p.CanWrite) { p.SetValue(target, convert(value, p.PropertyType, root)); return; }
			}
			throw new ArgumentException("View: " + t.Name + " has no field or property " + key);
		}

		static void add_calls(UnityEventBase e, JsonElement list, GameObject root)
		{
			foreach (var c in list.EnumerateArray())
				e.add_persistent((Object)convert(c, typeof(Object), root), c.GetProperty("method").GetString());
		}

		internal static object convert(JsonElement v, Type type, GameObject root)
		{
			switch (v.ValueKind)
			{
				case JsonValueKind.Null: return null;
				case JsonValueKind.String:
					return type.IsEnum ? Enum.Parse(type, v.GetString(), true) : v.GetString();
				case JsonValueKind.True: case JsonValueKind.False:
					return v.GetBoolean();
				case JsonValueKind.Number:
					return type.IsEnum ? Enum.ToObject(type, v.GetInt32()) : Convert.ChangeType(v.GetDouble(), type);
				case JsonValueKind.Object:
					if (v.TryGetProperty("resource", out var res))
					{
						Object o = Resources.Load(res.GetString());
						return type == typeof(Sprite) && o is Texture2D ? Resources.Load<Sprite>(res.GetString()) : o;
					}
					string path = v.GetProperty("ref").GetString();
					Transform tr = path == "." || path == "" ? root.transform : root.transform.Find(path);
					if (tr == null) throw new ArgumentException("View: no object " + path + " in " + root.name);
					if (v.TryGetProperty("component", out var cn)) return tr.gameObject.GetComponent(component_type(cn.GetString()) ?? typeof(void));
					return type == typeof(GameObject) || type == typeof(Object) ? tr.gameObject : type.IsAssignableFrom(typeof(Transform)) || typeof(Component).IsAssignableFrom(type) ? tr.gameObject.GetComponent(type) : tr.gameObject;
			}
			var f = v.EnumerateArray().ToArray();
			if (type == typeof(Vector2)) return new Vector2(num(f, 0), num(f, 1));
			if (type == typeof(Vector3)) return new Vector3(num(f, 0), num(f, 1), num(f, 2));
			if (type == typeof(Color)) return new Color(num(f, 0), num(f, 1), num(f, 2), f.Length > 3 ? num(f, 3) : 1);
			if (type == typeof(Rect)) return new Rect(num(f, 0), num(f, 1), num(f, 2), num(f, 3));
			Type et = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
			var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
			foreach (var x in f) list.Add(convert(x, et, root));
			if (!type.IsArray) return list;
			var arr = Array.CreateInstance(et, list.Count);
			list.CopyTo(arr, 0);
			return arr;
		}
		static float num(JsonElement[] f, int i) => i < f.Length ? f[i].GetSingle() : 0;
	}
}
