/*
 * Exposes the last started fill Image statically so other code can set its fill amount.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBarFill : MonoBehaviour {
	private Image image;
	public static ProgressBarFill active_progress_bar = null;
	void Start () {
		image = GetComponent<Image>();
		active_progress_bar = this;
	}
	public void on_update(float progress) {
		image.fillAmount = progress;
	}
}
