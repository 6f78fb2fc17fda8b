/*
 * Turns the object in response to a one-finger touch drag or a held Fire1 mouse drag, but only
 * while Core's gyro flag is off. Each late update it compares the pointer with the last sample and
 * converts the difference into pitch and yaw.
 */
using UnityEngine;

public class ElravexTouchLook : MonoBehaviour
{
    private Vector3 oldTouchPosition;
    private Vector3 oldTouchVector;
    private float amplify=5f;

    public void LateUpdate()
    {
        if (!Core.get_instance().gyro) lookat_by_touch();
    }
    
    void lookat_by_touch()
    {
        if (Input.touchCount == 1 || Input.GetButton("Fire1"))
        {
            // A zero vector means there is no previous sample, so the first frame of a drag only
            // records the position and does not rotate.
            if (oldTouchPosition == Vector3.zero) oldTouchPosition = get_position();
            else
            {
                Vector3 newTouchPosition = get_position();
                Vector3 x=newTouchPosition-oldTouchPosition;
                Vector3 rotate=transform.rotation.eulerAngles;
                // Example: a 10-pixel rightward drag gives 10*Deg2Rad*5, about 0.87 degrees of
                // yaw. Roll is always reset to zero, and the reverse flag flips both signs.
                if(Core.get_instance().enable_reverse_direction_by_default) transform.rotation=Quaternion.Euler(rotate.x+x.y*Mathf.Deg2Rad*amplify,rotate.y-x.x*Mathf.Deg2Rad*amplify,0f);
                else transform.rotation=Quaternion.Euler(rotate.x-x.y*Mathf.Deg2Rad*amplify,rotate.y+x.x*Mathf.Deg2Rad*amplify,0f);
                oldTouchPosition = newTouchPosition;
            }
        }
        else
        {
            // Clearing the sample on release keeps the next drag from jumping.
            oldTouchPosition=Vector3.zero;
        }
    }
    
    Vector3 get_position()
    {
        // With no touches, the mouse position is used.
        if(Input.touchCount==0) return Input.mousePosition;
        return Input.GetTouch(0).position;
    }

}
