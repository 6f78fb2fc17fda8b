/*
 * Themes the UI components on this GameObject once at Start, reading Core's color, text-color and
 * font tables by key.
 */
using UnityEngine;
using UnityEngine.UI;

public class ApplyTheme : MonoBehaviour {
	public string key = "main";
	void Start() {
		apply();
	}
	/// <summary>
	/// Each component type present is themed and none is required, so an object with only a Text
	/// gets just the text color and font.
	/// </summary>
	private void apply() {
		var raw_image = this.gameObject.GetComponent<RawImage>();
		if(raw_image != null) {
			raw_image.color = get_color();
		}
		var image = this.gameObject.GetComponent<Image>();
		if(image != null) {
			image.color = get_color();
		}
		var text = this.gameObject.GetComponent<Text>();
		if(text != null) {
			text.color = get_text_color();
			text.font = get_font();
		}
	}
	/// <summary>
	/// Every lookup falls back when the key is missing: white here, black for text, and the
	/// built-in Arial for fonts.
	/// </summary>
	private Color get_color() {
		if(Core.get_instance().colors.ContainsKey(key)) {
			return Core.get_instance().colors[key];
		}
		return Color.white;
	}
	private Color get_text_color() {
		if(Core.get_instance().text_colors.ContainsKey(key)) {
			return Core.get_instance().text_colors[key];
		}
		return Color.black;
	}
	private Font get_font() {
		if(Core.get_instance().fonts.ContainsKey(key)) {
			return Core.get_instance().fonts[key];
		}
		return Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
	}
}
