using UnityEngine;

public class LoadingIconRotationSmooth : MonoBehaviour {
	private int counter = 0;
	public float degree = 22.5f;
	// update is called once per frame
	private void Update() {
		counter++;
		// Turns a fixed amount per frame, so speed depends on frame rate: 16 frames per turn at
		// 22.5.
		transform.Rotate(0.0f, 0.0f, degree);
	}
}
