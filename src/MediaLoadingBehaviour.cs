/*
 * Each frame, enables this object's RawImage only while ElsatorMedia.active_media exists and
 * reports it is not ready. With no active media, or no RawImage found at Start, nothing is shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class MediaLoadingBehaviour : MonoBehaviour
{
    private RawImage image;

	// Use this for initialization
	void Start () {
        image = gameObject.GetComponent<RawImage>();
    }
	
	// Update is called once per frame
	void Update () {
        if (ElsatorMedia.active_media != null) {
            if (ElsatorMedia.active_media.is_not_ready()) {
                show();
            } else {
                hide();
            }
        } else {
            hide();
        }
    }

    void hide () {
        if (image != null) {
            image.enabled = false;
        }
    }

    void show () {
        if (image != null) {
            image.enabled = true;
        }
    }
}
