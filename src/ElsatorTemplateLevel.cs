using System.Linq;

/// <summary>
/// A screen template: the scene it opens and, for templates shown inside the 3D viewer (app_3d),
/// the canvas the cinema adds.
/// </summary>
public class ElsatorTemplateLevel
{
	public int template_level_id = -1;
	public string scene_name = string.Empty;
	public string canvas_name = string.Empty;
	public bool app_3d = false;

	public ElsatorTemplateLevel()
	{
	}

	/// <summary>
	/// The template branding level 15 chooses for home; without that branding, the plain home
	/// screen (elsator_home).
	/// </summary>
	public static ElsatorTemplateLevel get_home_template()
	{
		ElsatorBranding home = ElsatorBranding.get(15);
		if (home != null && home.template_level() != null)
		{
			return home.template_level();
		}
		return DataManager.get_instance().template_levels.FirstOrDefault(t => t.scene_name == "elsator_home");
	}
}
