/*
 * Depth-first search by name: it checks the object itself, then each child subtree in order, and
 * returns the first match or null.
 */
using UnityEngine;

public static class canvas_base_enstension
{
    public static GameObject find_from_children(this GameObject go, string name)
    {
        if (go.name == name)
        {
            return go;
        }

        foreach (Transform child in go.transform)
        {
            GameObject found = find_from_children(child.gameObject, name);
            if (found != null)
            {
                return found;
            }
        }

        return null;
    }
}
