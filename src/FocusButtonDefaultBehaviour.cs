using UnityEngine;

public class FocusButtonDefaultBehaviour : MonoBehaviour {

	// Use this for initialization
	void Start () {
    // Faces the main camera once at start; it does not follow later camera movement.
    this.gameObject.transform.LookAt( Camera.main.transform.position );
	}
}
