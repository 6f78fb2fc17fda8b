/*
 * Reads and writes text files under Core's persistent data path, and asks Android for the external
 * storage directory. Relative paths are joined to the data path before each System.IO call, and a
 * single lazily created instance is shared.
 */
using UnityEngine;
using System.IO;

public class file_io_unity
{

    /// <summary>
    /// Built when the singleton is first created.
    /// </summary>
    private AndroidJavaClass android_os_environment = new AndroidJavaClass("android.os.Environment");

    protected static file_io_unity instance = null;
    protected file_io_unity() { }
    public static file_io_unity get_instance()
    {
        if (instance == null)
        {
            instance = new file_io_unity();
        }
        return instance;
    }

    public bool Exists(string path)
    {
        return File.Exists(get_unity_path(path));
    }
    public void WriteText(string path, string content)
    {
        File.WriteAllText(get_unity_path(path), content);
    }
    /// <summary>
    /// Throws if the file is missing; callers can check Exists first.
    /// </summary>
    public string ReadText(string path)
    {
        return File.ReadAllText(get_unity_path(path));
    }
    /// <summary>
    /// Path.Combine returns path unchanged when it is rooted, so an absolute path bypasses the data
    /// folder.
    /// </summary>
    public string get_unity_path(string path)
    {
        return Path.Combine(get_data_path(), path);
    }

    public string get_data_path()
    {
        return Core.get_instance().persistent_data_path;
    }

    public string get_external_storage_path()
    {
        // Any failure, such as running outside Android, is logged and returns an empty string.
        try
        {
            AndroidJavaObject path = android_os_environment.CallStatic<AndroidJavaObject>("getExternalStorageDirectory");
            return path.Call<string>("getAbsolutePath");
        }
        catch
        {
            Debug.Log("get_external_storage_path failed");
            return string.Empty;
        }
    }
}
