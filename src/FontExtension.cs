/*
 * Loads a default font from Resources and assigns it to each active Text under the game object,
 * including its own; nothing changes if the load returns null.
 */
using UnityEngine;
using UnityEngine.UI;

public static class FontExtension{
	public static void apply_default_font(this GameObject go){
		var default_font = Resources.Load("files/fonts/default_font") as Font;
		if (default_font != null) {
			foreach(var t in go.GetComponentsInChildren<Text>())
				t.font = default_font;
		}
	}
}
