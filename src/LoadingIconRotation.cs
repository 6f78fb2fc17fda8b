using UnityEngine;

public class LoadingIconRotation : MonoBehaviour {
	private int counter = 0;
	private float degree = -22.5f;
	// update is called once per frame
	private void Update() {
		counter++;
		// Turns 22.5 degrees every fifth frame: 16 steps, 80 frames per full turn.
		if (counter % 5 == 0)
		{
			transform.Rotate(0.0f, 0.0f, degree);
		}
	}
}
