using System.Linq;
using UnityEngine;

/// <summary>
/// A viewer scene: its extent in degrees (width round, height from top to bottom) and the category
/// grid of Core's active category shown in it.
/// </summary>
public class ElsatorSceneLevel
{
	public int scene_level_id = -1;
	public float width = 360.0f;
	public float height = 180.0f;

	public ElsatorSceneLevel()
	{
	}

	public static ElsatorSceneLevel get_active()
	{
		return DataManager.get_instance().scene_levels.FirstOrDefault(s => s.scene_level_id == Core.get_instance().active_elsator_scene_level_id);
	}

	public void apply(GameObject parent, bool visible)
	{
		if (Core.get_instance().active_category != null)
		{
			Core.get_instance().active_category.apply(parent, visible);
		}
	}

	public void destroy()
	{
		apply(null, false);
	}

	/// <summary>
	/// angle in degrees to the right of straight ahead, altitude in degrees down from the top (90 is
	/// the horizon).
	/// </summary>
	public static Vector3 get_spherical_position(float angle, float altitude, float radius)
	{
		return ElravexUtils.uv_to_spherical(radius, 0.25f + angle / 360.0f, altitude / 180.0f);
	}
}
