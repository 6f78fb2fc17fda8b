using UnityEngine;

/// <summary>
/// Start is empty, so this component does nothing once attached.
/// </summary>
public class WebCamPreview : MonoBehaviour {
    // Use this for initialization
    void Start () {
    }
}
