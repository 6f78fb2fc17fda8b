/*
 * When display_circle_center is set, caches its Image and registers itself in FocusDataManager's
 * loadings; otherwise it deactivates. OnFocus copies the given value into fillAmount.
 */
using UnityEngine;
using UnityEngine.UI;

public class FocusButtonLoadingBehaviour : MonoBehaviour {
	
	private Image image;
	// Use this for initialization
	void Start () {
		if (Core.get_instance().display_circle_center)
		{
			image = this.gameObject.GetComponent<Image>();
			FocusDataManager.get_instance().loadings.Add(this.gameObject);
		}
		else
		{
			this.gameObject.SetActive(false);
		}
	}
	
	public void OnFocus(float focus)
	{
		if (image == null)
		{
			return;
		}
		image.fillAmount = focus;
	}
}
