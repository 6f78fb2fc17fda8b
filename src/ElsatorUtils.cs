/*
 * Derives an icon path from a video path by replacing each listed video extension with .png, e.g.
 * clips/a.mp4 becomes clips/a.png.
 */
using System.Collections.Generic;
using UnityEngine.UI;

public class ElsatorUtils {
    private static List<string> supported_video_format;

    public ElsatorUtils() {
		
	}

    public static string get_icon_path(string video_path) {
        string result = video_path;
        foreach (var item in supported_video_format) {
            // Replace works anywhere in the path, not only at the end, so dir.ts/a.mp4 becomes
            // dir.png/a.png.
            result = result.Replace(item, ".png");
        }
        return result;
    }

    static ElsatorUtils() {
        List<string> list = new List<string>();
        list.Add(".avi");
        list.Add(".mp4");
        list.Add(".3gp");
        list.Add(".ts");
        list.Add(".webm");
        list.Add(".mkv");
        list.Add(".f4v");
        list.Add(".flv");
        supported_video_format = list;
    }
}
