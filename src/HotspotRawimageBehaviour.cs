/*
 * Shows a hotspot's image in this RawImage, but only for the layout this element names. Every
 * frame, apply clears the element when the hotspot is gone or faded out. It sets the alpha, and
 * when the hotspot changes it starts an image load through the loading indicator. The indicator
 * stops when the load's callback sizes and shows the image.
 */
using UnityEngine;
using UnityEngine.UI;

public class HotspotRawimageBehaviour : HotspotDeferredBehaviour
{
	RawImage raw_image;
	public ElsatorHotspot hotspot;
	
	ElsatorHotspot last_hotspot;

	void Start()
	{
		raw_image = gameObject.GetComponent<RawImage>();
		apply();
	}

	void Update()
	{
		apply();
	}

	void apply()
	{
		if(hotspot != null)
		{
			// Only the element whose layout matches the hotspot is drawn; the others keep running
			// but stay disabled.
			raw_image.enabled = hotspot.layout == layout;	
		}

		if(hotspot == null || (!hotspot.stick && Core.get_instance().hotspot_visiblity <= 0))
		{
			raw_image.texture = null;
			hotspot = null;
			last_hotspot = null;
			raw_image.rectTransform.sizeDelta = new Vector2(0, 0);
		}

		if(raw_image != null)
		{
            if(hotspot != null && hotspot.stick)
            {
                raw_image.color = Color.white;
            }
            else
            {
			    raw_image.color = new Color(1,1,1, Core.get_instance().hotspot_visiblity);
            }

			// Runs once per hotspot change: the image is hidden until its load reports a texture.
			if(last_hotspot != hotspot)
			{
				last_hotspot = hotspot;

				raw_image.color = new Color(1, 1, 1, 0);

				if(hotspot != null && hotspot.image != null)
				{
					if(hotspot.image.element == "image")
					{
						loading_started();

						// The image is sized from the hotspot it was loaded for, which may have
						// been cleared or changed by the time it arrives.
						ElsatorHotspot loaded_hotspot = hotspot;
						hotspot.image.assign_image(raw_image, true, r =>
						{
							if(r.texture != null)
							{
								// image_size is a percentage, and the image's height is that share
								// of 200 (320 for non-default layouts). For example, image_size 50
								// in the default layout with a 1600×900 texture gives a height of
								// 100 and a width of about 178.
								float ratio_width = loaded_hotspot.image_size/100.0f;
							
								float width = 200*ratio_width;
								if(loaded_hotspot.layout != "default")
								{
									width = 320*ratio_width;
								}
								float width_ = raw_image.texture.width;
								float height_ = raw_image.texture.height;
								float ratio = (float)width_/(float)height_;
								
								raw_image.rectTransform.sizeDelta = new Vector2(width*ratio, width);
								// Non-sticky hotspots get their visibility alpha back on the next
								// frame.
								raw_image.color = Color.white;

								loading_end();
							}
						});
					}
					else if(hotspot.image.element == "video")
					{
					}
				}
				else
				{
					raw_image.texture = null;
				}
			}

			// Keeps the element invisible while the image is loading or missing.
			if(raw_image.texture == null)
			{
				raw_image.color = new Color(1, 1, 1, 0);
			}
		}
	}
}
