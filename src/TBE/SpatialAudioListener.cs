/*
 * Each frame, sends this transform's forward and up directions to PInvAudioEngine as the spatial
 * audio listener's orientation. When root is set, both vectors are first mapped into root's local
 * space with its inverse local-to-world matrix, ignoring translation, so the orientation is
 * relative to root.
 */
using UnityEngine;

namespace TBE {
public class SpatialAudioListener : MonoBehaviour {

    void Awake()
    {
    }

    public GameObject root;

    private TBVector3 ForwardVec;
    private TBVector3 UpVec;

    // Update is called once per frame
    void Update()
    {
        Vector3 forward = transform.forward;

        Vector3 up = transform.up;

        if (root != null)
        {
            forward = root.transform.localToWorldMatrix.inverse.MultiplyVector(forward);
            up = root.transform.localToWorldMatrix.inverse.MultiplyVector(up);
        }

        ForwardVec.set(forward.x, forward.y, forward.z);
        UpVec.set(up.x, up.y, up.z); 

        PInvAudioEngine.setListenerOrientation(ForwardVec, UpVec);
    }
}
}
