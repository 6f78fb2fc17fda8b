using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Moves between screens; each screen is a scene of the same name.
/// </summary>
public class Router
{
	protected static Router instance = null;

	private Router() {}

	public static Router get_instance()
	{
		if (instance == null) {
			instance = new Router();
		}
		return instance;
	}

	public void nagivate(string scene_name)
	{
		Debug.Log("navigate: " + scene_name);
		SceneManager.LoadScene(scene_name);
	}
}
