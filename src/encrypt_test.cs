/*
 * Debug GUI with two buttons that encrypt "test" and the device identifier through
 * encrypt_manager, each showing its Base64 result beneath it.
 */
using UnityEngine;
using System;

public class encrypt_test : MonoBehaviour
{
    private String test_value = string.Empty;
    private String udid_value = string.Empty;

    /// <summary>
    /// The results are kept in fields, so they stay on screen across repeated OnGUI calls until the
    /// next click.
    /// </summary>
    void OnGUI()
    {
        if (GUILayout.Button("Generate: test"))
        {
            test_value = encrypt_manager.get_instance().encrypt("test");
        }
        GUILayout.Label(test_value);
        if (GUILayout.Button("Generate: deviceUniqueIdentifier"))
        {
            udid_value = encrypt_manager.get_instance().encrypt(SystemInfo.deviceUniqueIdentifier.ToString());
        }
        GUILayout.Label(udid_value);
    }
}
