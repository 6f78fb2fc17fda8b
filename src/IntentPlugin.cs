using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The C# side of the app's Android plugin (Java class co.elsator.intentplugin.IntentPlugin).
/// </summary>
public class IntentPlugin
{
	protected static IntentPlugin instance = null;

	/// <summary>
	/// The plugin answers a thumbnail with UnitySendMessage to this object and method
	/// (VideoThumbnailRawImage sits on it), passing the save path.
	/// </summary>
	const string callback_object_name = "onPostExecute";
	const string callback_method_name = "onPostExecute";

	AndroidJavaClass plugin;
	Dictionary<string, KeyValuePair<GameObject, Action<GameObject, Texture2D>>> pending_thumbnails = new Dictionary<string, KeyValuePair<GameObject, Action<GameObject, Texture2D>>>();

	private IntentPlugin()
	{
		plugin = new AndroidJavaClass("co.elsator.intentplugin.IntentPlugin");
	}

	public static IntentPlugin get_instance()
	{
		if (instance == null)
		{
			instance = new IntentPlugin();
		}
		return instance;
	}

	public void volume_raise()
	{
		plugin.CallStatic("volumeRaise");
	}

	public void volume_lower()
	{
		plugin.CallStatic("volumeLower");
	}

	public string get_path()
	{
		return plugin.CallStatic<string>("getPath");
	}

	public void open_gallery()
	{
		plugin.CallStatic("openGallery");
	}

	/// <summary>
	/// Has the plugin write a thumbnail of the video to save_path, then calls callback(target,
	/// texture) once it is written. Without overwrite an existing file at save_path is used as it
	/// is; without load the callback gets no texture.
	/// </summary>
	public void create_and_save_thumbnail(string video_path, string save_path, bool overwrite, bool load, GameObject target, Action<GameObject, Texture2D> callback)
	{
		pending_thumbnails[save_path] = new KeyValuePair<GameObject, Action<GameObject, Texture2D>>(target, load ? callback : (go, texture) => callback(go, null));
		if (!overwrite && File.Exists(save_path))
		{
			on_post_execute_thumbnail(save_path);
			return;
		}
		plugin.CallStatic("createAndSaveThumbnail", video_path, save_path, callback_object_name, callback_method_name);
	}

	/// <summary>
	/// message is the save path of the written thumbnail.
	/// </summary>
	public void on_post_execute_thumbnail(string message)
	{
		KeyValuePair<GameObject, Action<GameObject, Texture2D>> pending;
		if (!pending_thumbnails.TryGetValue(message, out pending))
		{
			Debug.Log("IntentPlugin: no thumbnail requested for " + message);
			return;
		}
		pending_thumbnails.Remove(message);
		ActionFromUrl.run("file://" + message, (WWW www) =>
		{
			Texture2D texture = (www != null && www.error == null) ? www.texture : null;
			pending.Value(pending.Key, texture);
		});
	}
}
