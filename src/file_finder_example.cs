/*
 * Draws an immediate-mode list of the finder's folders and files as 50-pixel-high buttons.
 * Pressing a folder navigates into it; file buttons do nothing.
 */
using System.IO;
using UnityEngine;

public class file_finder_example : MonoBehaviour {

    file_finder f;

    void Start()
    {
        f = new file_finder();
    }

    void OnGUI()
    {
        foreach (string dir in f.directories)
        {
            if (GUILayout.Button(Path.GetFileName(dir), GUILayout.Height(50)))
            {
                // find swaps in a new directories list, so this loop keeps running over the old
                // list for the rest of the pass.
                f.find(dir);
            }
        }

        foreach (string file in f.files)
        {
            if (GUILayout.Button(Path.GetFileName(file), GUILayout.Height(50)))
            {
            }
        }
    }
}
