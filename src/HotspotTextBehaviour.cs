/*
 * Mirrors the assigned hotspot's text, font, colour and size onto this Text every frame.
 * Non-sticky hotspots take their alpha from the global hotspot visibility.
 */
using UnityEngine;
using UnityEngine.UI;

public class HotspotTextBehaviour : MonoBehaviour
{
	Text text;
	public ElsatorHotspot hotspot;
	
	void Start()
	{
		text = gameObject.GetComponent<Text>();
		text.alignment = TextAnchor.UpperLeft;
		text.horizontalOverflow = HorizontalWrapMode.Wrap;
	}

	void Update()
	{
		if(text != null && hotspot != null)
		{
            // These are reapplied every frame, so changes to the hotspot show up at once.
            text.font = FontManager.load(hotspot.text_font);
            text.color = hotspot.text_color;
            text.fontSize = hotspot.text_size;

            if(hotspot != null && hotspot.stick)
            {
            }
            else
            {
                text.color = new Color(text.color.r, text.color.g, text.color.b, Core.get_instance().hotspot_visiblity);
            }
            text.text = hotspot.text;

		}
	}
}
