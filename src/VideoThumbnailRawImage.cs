/*
 * Gets a video thumbnail through the IntentPlugin singleton and shows it on a target object. The
 * plugin's completion lambda calls apply, which sets the texture on any RawImage and Renderer
 * material present and then runs the stored callback.
 */
using System.IO;
using UnityEngine;

public class VideoThumbnailRawImage : MonoBehaviour {

    private System.Action<Texture2D> action;
    public string save_path;

    public static string get_save_path(string path)
    {
        // Only the video's file name is kept; get_icon_path maps it to a path under
        // persistentDataPath.
        return Path.Combine(Application.persistentDataPath, ElsatorUtils.get_icon_path(Path.GetFileName(path)));
    }

    public void load_thumbnail(string video_path, GameObject target, System.Action<Texture2D> action = null)
    {
        // A single callback field is held, so a second call before completion replaces the first
        // callback.
        this.action = action;
        this.save_path = get_save_path(video_path);
        IntentPlugin.get_instance().create_and_save_thumbnail(video_path, save_path, false, true, target, (go, www) => {
            apply(go, www);
        });
    }

    public void onPostExecute(string message)
    {
        IntentPlugin.get_instance().on_post_execute_thumbnail(message);
    }

    private void apply(GameObject go, Texture2D texture)
    {
        UnityEngine.UI.RawImage rawimage = go.GetComponent<UnityEngine.UI.RawImage>();
        if (rawimage != null) {
            rawimage.texture = texture;
        } 
        if (go.GetComponent<Renderer>() != null && go.GetComponent<Renderer>().material != null) {
            go.GetComponent<Renderer>().material.mainTexture = texture;
        }
        if (action != null) {
            action(texture);
        }
    }

}
