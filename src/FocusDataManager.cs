using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gaze state shared by all focus buttons: the centre-of-view loading indicators
/// (FocusButtonLoadingBehaviour) show the filling of the button being looked at.
/// </summary>
public class FocusDataManager
{
	protected static FocusDataManager instance = null;

	public List<GameObject> loadings = new List<GameObject>();

	private FocusDataManager() {}

	public void show_filling(float filling)
	{
		loadings.RemoveAll(loading => loading == null);
		foreach (GameObject loading in loadings)
		{
			loading.GetComponent<FocusButtonLoadingBehaviour>().OnFocus(filling);
		}
	}

	public static FocusDataManager get_instance()
	{
		if (instance == null)
		{
			instance = new FocusDataManager();
		}
		return instance;
	}
}
