using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Projection types, the per-eye layers and the screens the cinema shows media on.
/// </summary>
public class VRUtils
{
	public enum VRType
	{
		Spherical,
		SphericalCube,
		SphericalPyramid,
		TopBottomSpherial,
		Single180,
		cubic_3d_sbs,
		cubic_3d_stack,
		LeftRight180,
		TopBottom180
	}

	public enum VREye
	{
		Left,
		Right
	}

	/// <summary>
	/// Stored as an int by CoreStorable, so new values go at the end.
	/// </summary>
	public enum VRHeadTrakingMode
	{
		Nothing,
		Rich
	}

	public static int left_eye_layer_id = 8;
	public static int right_eye_layer_id = 9;

	/// <summary>
	/// Inward-facing quad of each cube face: direction, then the face's right and up as seen from
	/// the centre.
	/// </summary>
	private static Dictionary<string, Vector3[]> cube_faces = new Dictionary<string, Vector3[]>()
	{
		{ "front", new Vector3[] { Vector3.forward, Vector3.right, Vector3.up } },
		{ "back", new Vector3[] { Vector3.back, Vector3.left, Vector3.up } },
		{ "left", new Vector3[] { Vector3.left, Vector3.forward, Vector3.up } },
		{ "right", new Vector3[] { Vector3.right, Vector3.back, Vector3.up } },
		{ "up", new Vector3[] { Vector3.up, Vector3.right, Vector3.back } },
		{ "down", new Vector3[] { Vector3.down, Vector3.right, Vector3.forward } }
	};

	public static void set_layer(GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform child in go.transform)
		{
			set_layer(child.gameObject, layer);
		}
	}

	/// <summary>
	/// The screen template for one eye; the cinema instantiates it and scales it by 6000. Sphere
	/// screens get a fresh unit mesh here (the whole sphere, or its front half for 180 media), with
	/// each eye on its half of a stereo frame: left eye on the top or the left half. With the dual
	/// shader one screen takes the whole frame. Cubic screens hold one face per rendition, named
	/// "{panoramic}_{left|right}_{front|back|left|right|up|down}" (the rendition_id to match).
	/// </summary>
	public static GameObject load_screen_object(VRType type, VREye eye)
	{
		string side = eye == VREye.Left ? "left" : "right";
		if (type == VRType.cubic_3d_sbs || type == VRType.cubic_3d_stack)
		{
			GameObject cube = Resources.Load("Prefabs/screens/" + type + "_" + side) as GameObject;
			foreach (MeshFilter face in cube.GetComponentsInChildren<MeshFilter>(true))
			{
				face.sharedMesh = face_mesh(cube_faces[face.name.Substring(face.name.LastIndexOf('_') + 1)]);
			}
			return cube;
		}

		Rect area = new Rect(0, 0, 1, 1);
		if (!Core.get_instance().use_shader_dual())
		{
			if (type == VRType.TopBottomSpherial || type == VRType.TopBottom180)
			{
				area = new Rect(0, eye == VREye.Left ? 0.5f : 0, 1, 0.5f);
			}
			else if (type == VRType.LeftRight180)
			{
				area = new Rect(eye == VREye.Left ? 0 : 0.5f, 0, 0.5f, 1);
			}
		}
		bool half = type == VRType.Single180 || type == VRType.LeftRight180 || type == VRType.TopBottom180;

		GameObject sphere = Resources.Load("Prefabs/screens/sphere_" + side) as GameObject;
		sphere.GetComponent<MeshFilter>().sharedMesh = sphere_mesh(half ? Mathf.PI : 2 * Mathf.PI, area);
		return sphere;
	}

	/// <summary>
	/// Unit sphere seen from inside, laid out as ElsatorMedia.SphereBufferGeometry and
	/// ElravexUtils.uv_to_spherical, so a hotspot at (u, v) sits on the image point (u, 1 - v).
	/// </summary>
	private static Mesh sphere_mesh(float phi_length, Rect area)
	{
		int columns = 64;
		int rows = 32;
		List<Vector3> vertices = new List<Vector3>();
		List<Vector2> uvs = new List<Vector2>();
		List<int> triangles = new List<int>();

		for (int iy = 0; iy <= rows; iy++)
		{
			float v = (float)iy / rows;
			for (int ix = 0; ix <= columns; ix++)
			{
				float u = (float)ix / columns;
				vertices.Add(ElravexUtils.uv_to_spherical(1.0f, u * phi_length / (2 * Mathf.PI), v));
				uvs.Add(new Vector2(area.x + u * area.width, area.y + (1 - v) * area.height));
				if (ix < columns && iy < rows)
				{
					int a = iy * (columns + 1) + ix;
					int c = a + columns + 1;
					triangles.AddRange(new int[] { a, a + 1, c + 1, a, c + 1, c });
				}
			}
		}

		Mesh mesh = new Mesh();
		mesh.vertices = vertices.ToArray();
		mesh.uv = uvs.ToArray();
		mesh.triangles = triangles.ToArray();
		mesh.RecalculateBounds();
		return mesh;
	}

	private static Mesh face_mesh(Vector3[] face)
	{
		Vector3 centre = face[0] * 0.5f;
		Vector3 right = face[1] * 0.5f;
		Vector3 up = face[2] * 0.5f;

		Mesh mesh = new Mesh();
		mesh.vertices = new Vector3[] { centre - right + up, centre + right + up, centre - right - up, centre + right - up };
		mesh.uv = new Vector2[] { new Vector2(0, 1), new Vector2(1, 1), new Vector2(0, 0), new Vector2(1, 0) };
		mesh.triangles = new int[] { 0, 1, 3, 0, 3, 2 };
		mesh.RecalculateBounds();
		return mesh;
	}

	/// <summary>
	/// Guesses a frame's projection from its shape and logs it: a square frame is two stacked 2:1
	/// eyes (360 top-bottom), any other frame, or none, mono 360. The name is not read.
	/// </summary>
	public static VRType classify(Texture2D texture, string name)
	{
		VRType type = VRType.Spherical;

		if (texture != null && Mathf.Abs((float)texture.width / texture.height - 1.0f) < 0.1f)
		{
			type = VRType.TopBottomSpherial;
		}

		Debug.Log("classify: " + type);
		return type;
	}
}
