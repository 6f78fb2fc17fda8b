/*
 * Captures a head direction at a given time as texture coordinates. The forward vector is taken
 * into the root's frame, with a -90° yaw added to that frame, and mapped by
 * ElravexUtils.spherical_to_uv.
 */
using UnityEngine;

public class Sample
{
    public int t;
    public float head_u;
    public float head_v;

    public Sample()
    {

    }

    public Sample(int time, Transform root_object, Transform head_object)
    {
        t = time;
        Matrix4x4 root_matrix = root_object.localToWorldMatrix;
        root_matrix *= Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0f, -90f, 0f), Vector3.one);
        Vector2 uv = ElravexUtils.spherical_to_uv(root_matrix.inverse.MultiplyVector(head_object.forward));
        head_u = uv.x;
        head_v = uv.y;
    }
}
