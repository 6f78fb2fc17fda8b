/*
 * On start, loads three textures from Resources by name, logging each name first, and passes each
 * to VRUtils.classify with an empty second argument.
 */
using UnityEngine;

public class VRUtilsTest : MonoBehaviour {

	// Use this for initialization
	void Start () {
		doit ();
	}

	void doit () {
		Debug.Log ("3D TV James Camerons Avatar 3d Trailer in Stereoscopic 3D 1080p TRU3D_11");
		// The as cast yields null if the resource is missing or is not a Texture2D, and that null
		// is still passed to classify.
		Texture2D tex1 = Resources.Load("3D TV James Camerons Avatar 3d Trailer in Stereoscopic 3D 1080p TRU3D_11") as Texture2D;
		VRUtils.classify (tex1, string.Empty);

		Debug.Log ("3D TV Tangled 3D Trailer in Stereoscopic 3D 1080p TRU3D_1000");
		Texture2D tex2 = Resources.Load("3D TV Tangled 3D Trailer in Stereoscopic 3D 1080p TRU3D_1000") as Texture2D;
		VRUtils.classify (tex2, string.Empty);

		Debug.Log ("360 Heros 360 Video Scuba Diving Raw Footage 2500x1250 bit6_100");
		Texture2D tex3 = Resources.Load("360 Heros 360 Video Scuba Diving Raw Footage 2500x1250 bit6_100") as Texture2D;
		VRUtils.classify (tex3, string.Empty);
	}

	void OnGUI () {
	}
}
