/*
 * Shows a Save button that writes a short text to "tmp.txt" through file_io_unity, reads it back
 * and shows the result in a box below the button.
 */
using UnityEngine;

public class file_io_test : MonoBehaviour {

    string message = string.Empty;

    void OnGUI()
    {
        if (GUI.Button(new Rect(0, 0, 200, 100), "Save"))
        {
            file_io_unity.get_instance().WriteText("tmp.txt", "hi:)");
            message = file_io_unity.get_instance().ReadText("tmp.txt");
        }
        GUI.Box(new Rect(0, 100, 200, 100), message);
    }
}
