/*
 * Fades a shared overlay every frame, using Core.overlay_visibility as the alpha of this object's
 * renderer material, Text and Image, and shows Core.overlay_text in the Text. The value drops by
 * 0.01 per frame, so after a reset to 1.0 the overlay fades out over 100 frames.
 */
using UnityEngine;
using UnityEngine.UI;

public class OverlayBehaviour : MonoBehaviour {

    private Text text;

    private Image image;

    // Use this for initialization
    void Start () {
        text = gameObject.GetComponent<Text>();
        image = gameObject.GetComponent<Image>();
    }
	
	// Update is called once per frame
	void Update () {
        if (GetComponent<Renderer>() != null && GetComponent<Renderer>().material != null) {
            GetComponent<Renderer>().material.color = new Color(GetComponent<Renderer>().material.color.r, GetComponent<Renderer>().material.color.g, GetComponent<Renderer>().material.color.b, Core.get_instance().overlay_visibility);
        }

        if (text != null) {
            text.color = new Color(text.color.r, text.color.g, text.color.b, Core.get_instance().overlay_visibility);
            text.text = Core.get_instance().overlay_text;
        }

        if (image != null) {
            image.color = new Color(image.color.r, image.color.g, image.color.b, Core.get_instance().overlay_visibility);
        }

        // The decrement applies to Core's shared value, so every active OverlayBehaviour subtracts
        // its own 0.01 per frame.
        Core.get_instance().overlay_visibility -= 0.01f;

        // A fully faded overlay is pushed back to z 1000; a visible one sits at z 400.
        if (Core.get_instance().overlay_visibility <= 0.0f) {
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 1000);
        } else {
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 400);
        }
    }
}
