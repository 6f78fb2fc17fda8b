/*
 * Drives one hotspot display element from the global hotspot state on Core, every frame. It fades
 * the renderer, text, image and raw image with hotspot_visiblity. It also sets the text content,
 * layout and font by language. A new image file is loaded only when the image name changes. Audio
 * stops whenever visibility reaches zero. play_audio must be called from outside to start
 * commentary.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HotspotBehaviour : MonoBehaviour
{
	Text text;
	Image image;
	RawImage raw_image;
	AudioSource audio_source;
	
	string image_path = string.Empty;
	string audio_path = string.Empty;
	
	/// <summary>
	/// Shared by every instance; clear_played_audios empties it for all of them.
	/// </summary>
	public static List<string> played_audios = new List<string>();

	public static void clear_played_audios()
	{
		played_audios.Clear();
	}

	void Start()
	{
		text = gameObject.GetComponent<Text>();
		image = gameObject.GetComponent<Image>();
		raw_image = gameObject.GetComponent<RawImage>();
		audio_source = gameObject.GetComponent<AudioSource>();
	}

	void Update()
	{
		if(GetComponent<Renderer>() != null && GetComponent<Renderer>().material != null)
		{
			// Only the alpha changes; the material's RGB is kept.
			GetComponent<Renderer>().material.color = new Color(GetComponent<Renderer>().material.color.r, GetComponent<Renderer>().material.color.g, GetComponent<Renderer>().material.color.b, Core.get_instance().hotspot_visiblity);
		}

		if(text != null)
		{
			text.color = new Color(text.color.r, text.color.g, text.color.b, Core.get_instance().hotspot_visiblity);
			text.text = Core.get_instance().hotspot_text;

			// English text is left-aligned and wraps; other text is right-aligned and overflows,
			// with a Unicode font and a smaller size.
			if(Core.get_instance().english)
			{
				text.alignment = TextAnchor.UpperLeft;
				text.horizontalOverflow = HorizontalWrapMode.Wrap;
				text.font = Resources.Load("Fonts/Arial Narrow Bold") as Font;
				text.fontSize = 12;
			}
			else
			{
				text.alignment = TextAnchor.UpperRight;
				text.horizontalOverflow = HorizontalWrapMode.Overflow;
				text.font = Resources.Load("Fonts/Arial Unicode Dynamic Bold") as Font;
				text.fontSize = 10;
			}
		}

		if(image != null)
		{
			image.color = new Color(image.color.r, image.color.g, image.color.b, Core.get_instance().hotspot_visiblity);
			// The Image is shrunk to zero size every frame.
			image.rectTransform.sizeDelta = new Vector2(0, 0);
		}

		if(raw_image != null)
		{
			raw_image.color = new Color(raw_image.color.r, raw_image.color.g, raw_image.color.b, Core.get_instance().hotspot_visiblity);
			// Loading only when the name differs avoids reloading the texture every frame. A
			// missing file leaves the texture null and the old size in place.
			if(image_path != Core.get_instance().hotspot_image)
			{
				image_path = Core.get_instance().hotspot_image;
				raw_image.texture = Resources.Load("files/nofilter/"+image_path) as Texture2D;
				if(raw_image.texture != null)
				{
					float width = raw_image.texture.width;
					float height = raw_image.texture.height;
					float ratio = (float)width/(float)height;
					// Fixed 200 high, with width from the aspect ratio: a 400×200 texture gives
					// 400×200, and 100×200 gives 100×200.
					raw_image.rectTransform.sizeDelta = new Vector2(200*ratio, 200);
				}
			}

			// Hides the raw image while no texture is loaded, whatever visibility says.
			if(raw_image.texture == null)
			{
				raw_image.color = new Color(raw_image.color.r, raw_image.color.g, raw_image.color.b, 0);
			}
		}

		// Clearing audio_path on hide means the path is set again on the next play_audio.
		if(audio_source && Core.get_instance().hotspot_visiblity <= 0)
		{
			audio_path = string.Empty;
			audio_source.Stop();
		}
	}

	public void play_audio()
	{
		if(audio_source && Core.get_instance().audio_commentary)
		{
			// The file name comes from Core.hotspot_audio, under the same Resources folder as the
			// images.
			string path = "files/nofilter/"+Core.get_instance().hotspot_audio;
			
			audio_path = path;
			AudioClip audio_clip = Resources.Load(audio_path) as AudioClip;
			if(audio_clip != null)
			{
				audio_source.clip = audio_clip;
				audio_source.loop = false;
				// A clip that is already playing is not restarted. The clip is still swapped, and
				// that takes effect on the next Play.
				if(!audio_source.isPlaying)
				{
					audio_source.Play();
				}
			}
		}
	}
}
