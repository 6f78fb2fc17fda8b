// Part of the Unity engine stand-in: textures, materials, shaders, meshes, renderers, cameras, colliders, physics.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Texture : Object
	{
		[NonSerialized] internal int w, h;
		public virtual int width { get => w; set => w = value; }
		public virtual int height { get => h; set => h = value; }
	}

	/// <summary>A texture sized from its image header; pixels exist only once the code sets or reads them.</summary>
	public class Texture2D : Texture
	{
		[NonSerialized] byte[] rgba;
		[NonSerialized] internal byte[] source;

		public Texture2D(int width, int height) { w = width; h = height; }
		internal Texture2D() { }

		/// <summary>Width and height of a PNG or JPEG, or null when the bytes are neither.</summary>
		internal static (int, int)? image_size(byte[] b)
		{
			if (b == null || b.Length < 24) return null;
			if (b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
				return ((b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19], (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23]);
			if (b[0] != 0xFF || b[1] != 0xD8) return null;
			for (int i = 2; i + 9 < b.Length;)
			{
				if (b[i] != 0xFF) { i++; continue; }
				int m = b[i + 1];
				if (m == 0xD8 || m == 0x01 || (m >= 0xD0 && m <= 0xD7) || m == 0xFF) { i += m == 0xFF ? 1 : 2; continue; }
				if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
					return ((b[i + 7] << 8) | b[i + 8], (b[i + 5] << 8) | b[i + 6]);
				i += 2 + ((b[i + 2] << 8) | b[i + 3]);
			}
			return null;
		}

		/// <summary>Takes the size from the PNG/JPEG header; false (and 8x8) when the bytes are not an image.</summary>
		public bool LoadImage(byte[] data)
		{
			var size = image_size(data);
			rgba = null;
			if (size == null) { w = h = 8; source = null; return false; }
			(w, h) = size.Value;
			source = data;
			return true;
		}

		/// <summary>Pixels exist (black, transparent) from the first SetPixel; a loaded image is not decoded. Coordinates
		/// outside the texture repeat, as under Unity's default wrap mode.</summary>
		public void SetPixel(int x, int y, Color c)
		{
			x = (x % w + w) % w; y = (y % h + h) % h;
			if (rgba == null || rgba.Length != w * h * 4) { rgba = new byte[w * h * 4]; source = null; }
			int i = (y * w + x) * 4;
			rgba[i] = b8(c.r); rgba[i + 1] = b8(c.g); rgba[i + 2] = b8(c.b); rgba[i + 3] = b8(c.a);
		}
		static byte b8(float f) => (byte)Math.Round(Mathf.Clamp01(f) * 255);
		public void Apply() { }

		/// <summary>PNG (RGBA, 8 bits) of the pixels; a texture loaded from a PNG and not changed gives its own bytes.</summary>
		public byte[] EncodeToPNG()
		{
			if (rgba == null && source != null && source[0] == 0x89) return source;
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
				for (int y = h - 1; y >= 0; y--)
				{
					z.WriteByte(0);
					if (rgba != null) z.Write(rgba, y * w * 4, w * 4);
					else z.Write(new byte[w * 4]);
				}
			var o = new MemoryStream();
			o.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 });
			var ihdr = new byte[13];
			be(ihdr, 0, w); be(ihdr, 4, h); ihdr[8] = 8; ihdr[9] = 6;
			chunk(o, "IHDR", ihdr);
			chunk(o, "IDAT", raw.ToArray());
			chunk(o, "IEND", new byte[0]);
			return o.ToArray();
		}
		static void be(byte[] b, int i, int v) { b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v; }
		static void chunk(Stream o, string type, byte[] data)
		{
			var head = new byte[8];
			be(head, 0, data.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			o.Write(head);
			o.Write(data);
			uint crc = 0xFFFFFFFF;
			foreach (var seg in new[] { new ArraySegment<byte>(head, 4, 4), new ArraySegment<byte>(data) })
				foreach (byte x in seg)
				{
					crc ^= x;
					for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
				}
			var c = new byte[4];
			be(c, 0, (int)~crc);
			o.Write(c);
		}
	}

	public class Sprite : Object
	{
		[NonSerialized] internal Texture2D tex;
		public Texture2D texture => tex;
	}

	public class Shader : Object
	{
		/// <summary>A shader by name: a Resources shader view of that name if one exists, else a plain named shader.</summary>
		public static Shader Find(string name) => Resources.Load<Shader>("Shaders/" + name) ?? new Shader { name = name };
	}

	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; name = source.name; }
		internal Material() { }
		internal override Object clone() => new Material(this);
	}

	public class Mesh : Object
	{
		Vector3[] v = new Vector3[0], n = new Vector3[0];
		Vector2[] u = new Vector2[0];
		int[] t = new int[0];
		/// <summary>Arrays are copied in and out, as Unity's are.</summary>
		public Vector3[] vertices { get => (Vector3[])v.Clone(); set => v = (Vector3[])value.Clone(); }
		public Vector3[] normals { get => (Vector3[])n.Clone(); set => n = (Vector3[])value.Clone(); }
		public Vector2[] uv { get => (Vector2[])u.Clone(); set => u = (Vector2[])value.Clone(); }
		public int[] triangles { get => (int[])t.Clone(); set => t = (int[])value.Clone(); }
		public void Clear() { v = new Vector3[0]; n = new Vector3[0]; u = new Vector2[0]; t = new int[0]; }
		/// <summary>Nothing is drawn, so there are no bounds to keep.</summary>
		public void RecalculateBounds() { }
		internal override Object clone() => (Mesh)MemberwiseClone();
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		[NonSerialized] bool own;
		/// <summary>The filter's own mesh: a copy of a shared one on first use, a new one when there is none.</summary>
		public Mesh mesh
		{
			get
			{
				if (!own || !alive(sharedMesh)) { sharedMesh = alive(sharedMesh) ? (Mesh)sharedMesh.clone() : new Mesh(); own = true; }
				return sharedMesh;
			}
			set { sharedMesh = value; own = true; }
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material shared;
		[NonSerialized] bool own;
		/// <summary>The renderer's own material: the first read after an assignment makes an instance copy, as Unity does.</summary>
		public Material material
		{
			get
			{
				if (!own && alive(shared)) { shared = new Material(shared) { name = shared.name + " (Instance)" }; own = true; }
				return shared;
			}
			set { shared = value; own = false; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60, nearClipPlane = 0.3f;

		/// <summary>The first enabled camera on an active object tagged "MainCamera", else the first camera.</summary>
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (var go in Engine.scene_objects(false))
					foreach (var c in go.components)
						if (c is Camera cam && cam.enabled)
						{
							if (go.tag == "MainCamera") return cam;
							first ??= cam;
						}
				return first;
			}
		}
		public float aspect => (float)Screen.width / Screen.height;
		public Ray ViewportPointToRay(Vector3 p)
		{
			float t = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
			var d = new Vector3((2 * p.x - 1) * t * aspect, (2 * p.y - 1) * t, 1);
			Vector3 dir = transform.rotation * d;
			return new Ray(transform.position + dir * nearClipPlane, dir);
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		internal virtual bool raycast(Ray ray, float max, out RaycastHit hit) { hit = default; return false; }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		/// <summary>Ray against the sphere scaled by the largest axis of lossyScale; no hit from inside.</summary>
		internal override bool raycast(Ray ray, float max, out RaycastHit hit)
		{
			hit = default;
			Vector3 s = transform.lossyScale;
			float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			Vector3 c = transform.TransformPoint(center), oc = ray.origin - c;
			float b = Vector3.Dot(oc, ray.direction), q = oc.sqrMagnitude - r * r, disc = b * b - q;
			if (q <= 0 || disc < 0) return false;
			float d = -b - (float)Math.Sqrt(disc);
			if (d < 0 || d > max) return false;
			Vector3 p = ray.GetPoint(d);
			hit = new RaycastHit { collider = this, point = p, distance = d, normal = (p - c).normalized };
			return true;
		}
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point, normal;
		public float distance;
		public Transform transform => collider?.transform;
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, float.PositiveInfinity);
		/// <summary>The nearest hit among enabled colliders of active objects (layer 2, "Ignore Raycast", is skipped).</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default;
			bool any = false;
			foreach (var go in Engine.scene_objects(false))
			{
				if (go.layer == 2) continue;
				foreach (var c in go.components)
					if (c is Collider col && col.enabled && col.raycast(ray, maxDistance, out var h) && (!any || h.distance < hitInfo.distance)) { hitInfo = h; any = true; }
			}
			return any;
		}
	}
}
