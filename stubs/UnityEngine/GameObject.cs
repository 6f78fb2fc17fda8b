// Part of the Unity engine stand-in: GameObject, Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool active_self = true, keep, asset;
		public int layer;
		/// <summary>
		/// Any string is accepted here; Unity throws when the tag being set is not defined in the
		/// project's tags.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool enter)
		{
			this.name = name;
			attach(new Transform());
			if (enter) Engine.roots.Add(this);
		}

		public Transform transform => (Transform)components[0];
		public GameObject gameObject => this;
		public bool activeSelf => active_self;
		/// <summary>Active itself and through every parent; templates (assets) are never active in the scene.</summary>
		public bool activeInHierarchy => !is_asset && active_chain;
		internal bool is_asset => transform.root.gameObject.asset;
		internal bool active_chain { get { for (Transform t = transform; t != null; t = t.parent) if (!t.gameObject.active_self) return false; return true; } }

		public void SetActive(bool value)
		{
			if (value == active_self) return;
			bool was = activeInHierarchy;
			active_self = value;
			if (was != activeInHierarchy) Engine.activation(this, !was);
		}

		internal void attach(Component c)
		{
			c.go = this;
			components.Add(c);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return transform;
			var c = (Component)Activator.CreateInstance(type, true);
			if (c is RectTransform rt)
			{
				if (transform is RectTransform old) return old;
				transform.become(rt);
				return rt;
			}
			attach(c);
			if (activeInHierarchy) Engine.wake(c);
			return c;
		}

		public T GetComponent<T>() { foreach (var c in components) if (c is T t) return t; return default; }
		public Component GetComponent(Type type) { foreach (var c in components) if (type.IsInstanceOfType(c)) return c; return null; }
		public T[] GetComponents<T>() { var l = new List<T>(); foreach (var c in components) if (c is T t) l.Add(t); return l.ToArray(); }
		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) { var a = collect<T>(includeInactive, true); return a.Count > 0 ? a[0] : default; }
		public T[] GetComponentsInChildren<T>() => collect<T>(false, false).ToArray();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => collect<T>(includeInactive, false).ToArray();

		List<T> collect<T>(bool inactive, bool first)
		{
			var l = new List<T>();
			if (inactive || active_chain) walk(this, l, inactive, first);
			return l;
		}
		static bool walk<T>(GameObject go, List<T> l, bool inactive, bool first)
		{
			foreach (var c in go.components) if (c is T t) { l.Add(t); if (first) return true; }
			foreach (var ch in go.transform.children)
				if ((inactive || ch.gameObject.active_self) && walk(ch.gameObject, l, inactive, first)) return true;
			return false;
		}

		/// <summary>Calls the method on every MonoBehaviour of this active object; a missing receiver is logged
		/// as an error, as Unity does by default.</summary>
		public void SendMessage(string methodName, object value)
		{
			bool received = false;
			if (activeInHierarchy)
				foreach (var c in components.ToArray())
					if (c is MonoBehaviour mb && Object.alive(mb)) received |= Engine.send(mb, methodName, value);
			if (!received)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		/// <summary>An active object by name, or by path ("A/B", "/Root/A") through the hierarchy.</summary>
		public static GameObject Find(string name)
		{
			string[] parts = name.Trim('/').Split('/');
			foreach (var r in Engine.roots.ToArray())
			{
				if (!r.active_self || !alive(r)) continue;
				var found = find_in(r, parts, name.StartsWith("/"));
				if (found != null) return found;
			}
			return null;
		}
		static GameObject find_in(GameObject go, string[] parts, bool rooted)
		{
			if (go.name == parts[parts.Length - 1] && matches_path(go, parts, rooted)) return go;
			foreach (var ch in go.transform.children)
				if (ch.gameObject.active_self) { var f = find_in(ch.gameObject, parts, rooted); if (f != null) return f; }
			return null;
		}
		static bool matches_path(GameObject go, string[] parts, bool rooted)
		{
			Transform t = go.transform;
			for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
				if (t == null || t.gameObject.name != parts[i]) return false;
			return !rooted || t == null;
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject go;
		[NonSerialized] internal bool awoken;
		public GameObject gameObject => go;
		public Transform transform => go?.transform;
		public override string name { get => go?.name ?? ""; set { if (go != null) go.name = value; } }
		public string tag { get => go.tag; set => go.tag = value; }
		public T GetComponent<T>() => go.GetComponent<T>();
		public Component GetComponent(Type type) => go.GetComponent(type);
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
		public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
		/// <summary>Called once when the component first becomes part of an active object (Awake time).</summary>
		internal virtual void on_awake() { }
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		public bool enabled
		{
			get => _enabled;
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (awoken && go.activeInHierarchy && this is MonoBehaviour mb) Engine.message(mb, value ? "OnEnable" : "OnDisable");
			}
		}
		public bool isActiveAndEnabled => _enabled && go != null && go.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine) => Engine.start_coroutine(this, routine);
	}
}
