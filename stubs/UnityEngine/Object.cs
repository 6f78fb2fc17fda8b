// Part of the Unity engine stand-in: Object (null semantics, Instantiate, Destroy) and serialized copying.
#pragma warning disable SYSLIB0050
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }

	public class Object
	{
		internal bool destroyed;
		string _name = "";
		public virtual string name { get => _name; set => _name = value ?? ""; }

		/// <summary>
		/// The ID is the identity hash from RuntimeHelpers, which two live objects can share;
		/// Unity's instance IDs are unique among loaded objects.
		/// </summary>
		public int GetInstanceID() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		public override string ToString() => name + " (" + GetType().FullName + ")";

		internal static bool alive(Object o) => (object)o != null && !o.destroyed;
		public static implicit operator bool(Object o) => alive(o);
		/// <summary>Destroyed objects compare equal to null, as in Unity.</summary>
		public static bool operator ==(Object a, Object b)
		{
			bool la = alive(a), lb = alive(b);
			if (!la || !lb) return !la && !lb;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o == null ? !alive(this) : ReferenceEquals(this, o);
		public override int GetHashCode() => GetInstanceID();
		internal virtual Object clone() => (Object)MemberwiseClone();

		public static Object Instantiate(Object original) => Serial.instantiate(original, null, false, null, default);
		public static Object Instantiate(Object original, Transform parent) => Serial.instantiate(original, parent, false, null, default);
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Serial.instantiate(original, parent, instantiateInWorldSpace, null, default);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Serial.instantiate(original, null, true, position, rotation);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Serial.instantiate(original, parent, true, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);

		/// <summary>Destroys at the end of the current frame (or after t seconds).</summary>
		public static void Destroy(Object obj) => Destroy(obj, 0);
		public static void Destroy(Object obj, float t) { if (alive(obj)) Engine.destroy_later(obj, t); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (!go) return;
			if (go.transform.parent == null) go.keep = true;
			else Debug.Log("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
		}
		public static T FindObjectOfType<T>() where T : Object { var all = FindObjectsOfType<T>(); return all.Length > 0 ? all[0] : null; }
		public static T[] FindObjectsOfType<T>() where T : Object => Engine.find_all<T>(false).ToArray();
	}

	/// <summary>Unity's serialized copy, used by Instantiate: fields Unity serializes are copied, references inside
	/// the copied tree are remapped to the copies, everything else keeps its field initialiser.</summary>
	internal static class Serial
	{
		static readonly Dictionary<Type, FieldInfo[]> fields_cache = new Dictionary<Type, FieldInfo[]>();
		static readonly object skip = new object();

		internal static Object instantiate(Object original, Transform parent, bool world, Vector3? position, Quaternion rotation)
		{
			if (!Object.alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
			{
				// An asset that is neither a GameObject nor a component is copied with clone(),
				// which by default is MemberwiseClone. Every field is copied, including
				// unserialized ones, and reference fields keep pointing at the same objects. Unity
				// instead makes a serialized copy, as it does for GameObjects.
				var o = original.clone();
				o.name = original.name + "(Clone)";
				return o;
			}
			var map = new Dictionary<Object, Object>();
			GameObject copy = copy_tree(src, map);
			foreach (var kv in map) if (kv.Key is Component c && !(c is Transform)) copy_fields(c, kv.Value, map, 0);
			copy.name = src.name + "(Clone)";
			Transform t = copy.transform;
			Vector3 wp = src.transform.position;
			Quaternion wr = src.transform.rotation;
			if (parent != null) t.set_parent_raw(parent);
			if (position.HasValue) { t.position = position.Value; t.rotation = rotation; }
			else if (parent == null || world) { t.position = wp; t.rotation = wr; }
			Engine.enter_scene(copy);
			return map[original];
		}

		static GameObject copy_tree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, false);
			map[src] = go;
			go.asset = true;
			go.active_self = src.active_self;
			go.layer = src.layer;
			go.tag = src.tag;
			foreach (var c in src.components)
			{
				Component n;
				if (c is Transform st)
				{
					n = c is RectTransform ? go.AddComponent<RectTransform>() : go.transform;
					var nt = (Transform)n;
					nt.lp = st.lp; nt.lr = st.lr; nt.ls = st.ls;
					if (c is RectTransform) copy_fields(c, n, map, 0);
				}
				else
				{
					n = (Component)Activator.CreateInstance(c.GetType(), true);
					go.attach(n);
				}
				map[c] = n;
			}
			foreach (Transform child in src.transform.children)
				copy_tree(child.gameObject, map).transform.set_parent_raw(go.transform);
			return go;
		}

		static FieldInfo[] serialized_fields(Type type)
		{
			lock (fields_cache)
			{
				if (fields_cache.TryGetValue(type, out var fs)) return fs;
				var list = new List<FieldInfo>();
				for (Type t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType)
				{
					bool engine = t.Assembly == typeof(Object).Assembly;
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if ((f.Attributes & FieldAttributes.NotSerialized) == 0 && !f.IsInitOnly && (engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
							list.Add(f);
				}
				return fields_cache[type] = list.ToArray();
			}
		}

		internal static void copy_fields(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			foreach (var f in serialized_fields(src.GetType()))
			{
				object v = copy_value(f.GetValue(src), f.FieldType, map, depth);
				if (v != skip) f.SetValue(dst, v);
			}
		}

		static object copy_value(object v, Type type, Dictionary<Object, Object> map, int depth)
		{
			// A null field stays null in the copy, and a null delegate or object-typed field keeps
			// its initialiser. Unity's serializer does not keep null for serializable classes,
			// arrays and lists: after instantiation they hold a new, empty value.
			if (v == null) return typeof(Delegate).IsAssignableFrom(type) || type == typeof(object) ? skip : null;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			if (v is Events.UnityEventBase e) return e.copy(map);
			Type t = v.GetType();
			if (t.IsValueType || v is string) return v;
			if (v is Delegate || type == typeof(object) || depth > 7) return skip;
			if (v is Array a)
			{
				var r = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) { var x = copy_value(a.GetValue(i), t.GetElementType(), map, depth + 1); r.SetValue(x == skip ? null : x, i); }
				return r;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var r = (IList)Activator.CreateInstance(t);
				Type et = t.GetGenericArguments()[0];
				foreach (var item in (IList)v) { var x = copy_value(item, et, map, depth + 1); r.Add(x == skip ? null : x); }
				return r;
			}
			if ((t.Attributes & TypeAttributes.Serializable) == 0 || t.Assembly == typeof(object).Assembly || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return skip;
			var n = Activator.CreateInstance(t, true);
			copy_fields(v, n, map, depth + 1);
			return n;
		}
	}
}
