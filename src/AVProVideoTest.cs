using UnityEngine;
using RenderHeads.Media.AVProVideo;

public class AVProVideoTest : MonoBehaviour {

	public string path = string.Empty;

	// Use this for initialization
	void Start () {
		// The scene needs an object named "sphere", and path is set in the inspector.
		GameObject target = GameObject.Find("sphere");
		AVProVideoManager.get_instance ().load_and_play (path, true, true, target, false, false);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
