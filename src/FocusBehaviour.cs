/*
 * Each frame, sets focus to whether the first collider hit by a ray through the main camera's
 * viewport centre belongs to this object.
 */
using UnityEngine;

public class FocusBehaviour : MonoBehaviour
{
    public bool focus = true;

    void Update()
    {
        on_update();
    }

    void on_update()
    {
        Ray r = Camera.main.ViewportPointToRay(new Vector3(0.5f,0.5f,0f));
        RaycastHit raycastHit;
        if (Physics.Raycast(r, out raycastHit))
        {
            if(raycastHit.collider.gameObject==this.gameObject) focus=true;
            else focus=false;
        }
        else focus=false;
    }
}
