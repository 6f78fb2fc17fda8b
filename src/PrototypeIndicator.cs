/*
 * Draws a fixed development-build warning label with IMGUI on every GUI pass.
 */
using UnityEngine;

public class PrototypeIndicator : MonoBehaviour {
    void OnGUI()
    {
        GUILayout.Label( "Development version\nNOT FOR PUBLISH" );
    }
}
