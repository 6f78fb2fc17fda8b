/*
 * Sets this object's Canvas to use the main camera once at start; the Canvas component must be
 * present, or this throws.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasButtonBehaviour : MonoBehaviour
{
    void Start()
    {
        Canvas canvas = gameObject.GetComponent<Canvas>();
        // Camera.main is read once here, so a main camera that changes later is not picked up.
        canvas.worldCamera = Camera.main;

        GraphicRaycaster gr = gameObject.GetComponent<GraphicRaycaster>();
        if(gr != null)
        {
        }
    }
}
