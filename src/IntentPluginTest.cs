/*
 * Draws two stacked buttons that ask the shared IntentPlugin instance to raise or lower volume.
 */
using UnityEngine;


public class IntentPluginTest : MonoBehaviour {

	void OnGUI () {
		if (GUI.Button (new Rect (10, 10, 200, 200), "Raise")) {
			IntentPlugin.get_instance ().volume_raise ();
		}
		if (GUI.Button (new Rect (10, 210, 200, 200), "Lower")) {
			IntentPlugin.get_instance ().volume_lower ();
		}
	}
}
