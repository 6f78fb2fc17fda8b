/*
 * Shows download progress as the fill of this object's Image. The image is hidden at start. Update
 * keeps writing the shared HttpTask progress into the fill, and loading_started shows the image
 * while loading_end hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class HotspotLoadingBehaviour : MonoBehaviour
{
	Image image;

	void Start()
	{
		image = gameObject.GetComponent<Image>();
		loading_end();
	}

	void Update()
	{
		// Runs every frame even while the image is hidden, so the fill is current once it is
		// shown.
		loading_progress(HttpTask.active_pogress);
	}

	public void loading_started()
	{
		if(image != null)
		{
			image.enabled = true;
			image.fillAmount = 0;
		}	
	}

	public void loading_progress(float progress)
	{
		if(image != null)
		{
			// Values of 1 or more are held at a full fill; values below 1 are not clamped.
			if(progress < 1)
			{
				image.fillAmount = progress;
			}
			else
			{
				image.fillAmount = 1;
			}
		}	
	}

	public void loading_end()
	{
		if(image != null)
		{
			image.fillAmount = 1;
			image.enabled = false;
		}	
	}
}
