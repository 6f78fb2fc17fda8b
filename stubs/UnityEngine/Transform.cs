// Part of the Unity engine stand-in: Transform hierarchy with local and world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] Transform _parent;
		[NonSerialized] internal List<Transform> children = new List<Transform>();
		[NonSerialized] internal Vector3 lp;
		[NonSerialized] internal Quaternion lr = Quaternion.identity;
		[NonSerialized] internal Vector3 ls = Vector3.one;

		public Vector3 localPosition { get => lp; set => lp = value; }
		public Quaternion localRotation { get => lr; set => lr = value.normalized; }
		public Vector3 localScale { get => ls; set => ls = value; }

		public Vector3 position
		{
			get => _parent == null ? lp : _parent.localToWorldMatrix.MultiplyPoint3x4(lp);
			set => lp = _parent == null ? value : _parent.worldToLocalMatrix.MultiplyPoint3x4(value);
		}
		public Quaternion rotation
		{
			get => _parent == null ? lr : _parent.rotation * lr;
			set => lr = (_parent == null ? value : Quaternion.Inverse(_parent.rotation) * value).normalized;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => _parent == null ? ls : Vector3.Scale(_parent.lossyScale, ls);

		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
		public Vector3 up => rotation * Vector3.up;
		public Vector3 right => rotation * Vector3.right;

		public Matrix4x4 localToWorldMatrix
		{
			get { var m = Matrix4x4.TRS(lp, lr, ls); return _parent == null ? m : _parent.localToWorldMatrix * m; }
		}
		public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;
		public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint3x4(p);

		public Transform parent { get => _parent; set => SetParent(value, true); }
		public Transform root { get { Transform t = this; while (t._parent != null) t = t._parent; return t; } }
		/// <summary>
		/// An index out of range throws the list's ArgumentOutOfRangeException here. Unity throws a
		/// UnityException ("Transform child out of bounds").
		/// </summary>
		public Transform GetChild(int index) => children[index];

		public void SetParent(Transform p) => SetParent(p, true);
		/// <summary>Reparents; with worldPositionStays the world position, rotation and (approximately) scale are kept.</summary>
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == _parent) return;
			for (Transform t = p; t != null; t = t._parent) if (t == this) return;
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			bool was = gameObject.activeInHierarchy;
			set_parent_raw(p);
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				ls = new Vector3(div(ws.x, ps.x), div(ws.y, ps.y), div(ws.z, ps.z));
			}
			if (was != gameObject.activeInHierarchy) Engine.activation(gameObject, !was);
		}
		static float div(float a, float b) => b == 0 ? 0 : a / b;

		internal void set_parent_raw(Transform p)
		{
			GameObject g = gameObject;
			if (_parent != null) _parent.children.Remove(this);
			else Engine.roots.Remove(g);
			_parent = p;
			if (p != null) p.children.Add(this);
			else if (!g.asset && !g.destroyed) Engine.roots.Add(g);
		}

		/// <summary>Swaps this transform for a RectTransform on the same object (AddComponent&lt;RectTransform&gt;).</summary>
		internal void become(Transform n)
		{
			n.go = go; n.awoken = awoken;
			n._parent = _parent; n.children = children; n.lp = lp; n.lr = lr; n.ls = ls;
			if (_parent != null) _parent.children[_parent.children.IndexOf(this)] = n;
			foreach (var c in children) c._parent = n;
			go.components[0] = n;
			destroyed = true;
		}

		/// <summary>A child (active or not) by name or by path "a/b" below this transform.</summary>
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (var part in path.Split('/'))
			{
				Transform next = null;
				foreach (var c in t.children) if (c.gameObject.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 d = worldPosition - position;
			if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, worldUp);
		}
		/// <summary>Turns by the Euler angles about the object's own axes.</summary>
		public void Rotate(float x, float y, float z) => localRotation = lr * Quaternion.Euler(x, y, z);

		/// <summary>Enumerates a snapshot of the children, so destroying or moving them meanwhile is safe.</summary>
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
	}
}
