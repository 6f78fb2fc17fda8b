/*
 * One wide button, labelled with the plugin's current path, opens the gallery when clicked.
 */
using UnityEngine;

public class IntentPluginTestGallery : MonoBehaviour {

	void OnGUI () {
		if (GUI.Button (new Rect (0, 0, 800, 200), IntentPlugin.get_instance().get_path())) {
			IntentPlugin.get_instance ().open_gallery ();
		}
	}
}
