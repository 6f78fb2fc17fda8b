using UnityEngine;

/// <summary>
/// Points on the viewer's sphere in the layout of ElsatorMedia.SphereBufferGeometry: phi = u * 2π
/// turns from -X through +Z (u 0.25 is straight ahead), theta = v * π goes down from +Y (v 0.5 is
/// the horizon).
/// </summary>
public class ElravexUtils
{
	public static Vector3 uv_to_spherical(float radius, float u, float v)
	{
		float phi = u * 2.0f * Mathf.PI;
		float theta = v * Mathf.PI;
		return new Vector3(-radius * Mathf.Cos(phi) * Mathf.Sin(theta), radius * Mathf.Cos(theta), radius * Mathf.Sin(phi) * Mathf.Sin(theta));
	}

	/// <summary>
	/// The inverse of uv_to_spherical for a direction of any length (u, v in 0..1).
	/// </summary>
	public static Vector2 spherical_to_uv(Vector3 direction)
	{
		Vector3 d = direction.normalized;
		float u = Mathf.Atan2(d.z, -d.x) / (2.0f * Mathf.PI);
		if (u < 0)
		{
			u += 1.0f;
		}
		float v = Mathf.Acos(Mathf.Clamp(d.y, -1.0f, 1.0f)) / Mathf.PI;
		return new Vector2(u, v);
	}
}
