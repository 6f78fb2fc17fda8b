/*
 * Shows a download progress panel on a radius-400 sphere, inside the radius-500 link objects. open
 * starts the cache manager on the request's URLs and shows the panel, and on_completed and
 * on_progress are called back per URL. update, polled by ElsatorBase3d.update, refreshes the
 * slider and text and fires on_next once all the URLs are done. The No button cancels this panel's
 * downloads and calls on_cancel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[Serializable]
public class ElsatorProgress
{		
	private GameObject opened;
  	private UnityEngine.UI.Slider download_slider;
    private UnityEngine.UI.Text text;
	private Action on_next;
	private Action on_cancel;
	/// <summary>
	/// The count returned by the cache manager's start, which is compared with the number of
	/// completed URLs.
	/// </summary>
	private int urls_count_to_download;

	private Vector3 position = Vector3.zero;

    private float progress;

    List<string> urls = new List<string>();
    private bool completed;
    /// <summary>
    /// Ensures on_next fires only once per open.
    /// </summary>
    private bool completed_executed;
    List<string> downloaded_urls = new List<string>();

	public ElsatorProgress()
	{
	}

	public ElsatorProgress(float u, float v, GameObject parent)
	{
		this.init (u, v, parent);
	}

	private void init(float u, float v, GameObject parent)
	{			
		this.position = ElravexUtils.uv_to_spherical (400, u, v);
		this.create (this.position, parent);
	}

    public void open(CacheFileRequest request, Action on_next, Action on_cancel)
    {
        Debug.Log("ElsatorProgress.open() " + request.debug_print());

        this.on_next = on_next;
		this.on_cancel = on_cancel;

        if (this.opened != null) 
		{
			// A panel that is already visible ignores the new request and keeps its running
			// download.
			if (this.opened.activeSelf == false) 
            {
                urls = request.urls;
                // A panel opened again starts a new request, not the finished one.
                completed = false;
                completed_executed = false;
                downloaded_urls.Clear();
                // start returns how many URLs need downloading. Zero flags completion without
                // showing the panel, so on_next runs on the next update.
                urls_count_to_download = Core.get_instance().cache_file_manager.start(urls, on_completed, on_progress);
                if (urls_count_to_download > 0)
                {
                    opened.SetActive(true);
                }
                else
                {
                    completed = true;
                }
			} 
		} 

	}

	public void close()
	{
		if (this.opened != null) 
		{
			this.opened.SetActive (false);
		} 
	}

    void on_completed(string url)
    {
        downloaded_urls.Add(url);
        Debug.Log("count " + downloaded_urls.Count + ":" + urls_count_to_download) ;
        // Using >= lets surplus or repeated completions still finish the run.
        if (downloaded_urls.Count >= urls_count_to_download)
        {
            this.completed = true;
        } 
    }

    void on_progress(string url, float progress)
    {
        // Only the latest reported value is kept, whichever URL reported it.
        this.progress = progress;
    }

	void update_ui()
	{
		if (this.opened != null) 
		{
			if (this.opened.activeSelf) 
			{
				if (this.download_slider != null) 
				{
					this.download_slider.value = this.progress;
				}

				if (this.text != null) 
                {
                    int total_count = urls.Count;
                    // Shows the file in progress as one past those done, capped at the total: with
                    // 2 of 3 done it shows 3, and with all 3 done it also shows 3.
                    int count = downloaded_urls.Count + 1;
                    if (count > total_count)
                        count = total_count;
                    // A progress of 0.456 is shown as 45.
                    int percent = (int)(this.progress * 100);
                    string total_count_str = total_count.ToString();
                    string count_str = count.ToString();
                    string percent_str = percent.ToString();

                    this.text.text = ElsatorBranding.get_text (89, true)
                        .Replace ("{{total_count}}", total_count_str)
                        .Replace ("{{count}}", count_str)
                        .Replace ("{{percent}}", percent_str);
				}
			} 
		} 
	}

    public void update()
    {
        // The UI refresh runs before the completion check.
        update_ui();
        if (this.completed && !completed_executed)
        {
            this.completed_executed = true;
            // The panel closes before on_next, so the next step starts with it hidden.
            close();
            if (on_next != null)
            {
                Debug.Log("ElsatorProgress:on_next");
                on_next();
            } else{
                Debug.Log("ElsatorProgress:on_next is null");
            }
        }
    }

	public bool should_ask_download()
	{
        return true;
	}

	private void create(Vector3 position, GameObject parent)
	{
		GameObject source = Resources.Load ("Prefabs/StickDownload") as GameObject;

		this.opened = GameObject.Instantiate (source, position, Quaternion.identity) as GameObject;
		if (parent != null)
		{
			this.opened.transform.SetParent (parent.transform);
		}
		this.opened.transform.localPosition = position;
		// The panel is turned to face the camera once, when it is built.
		this.opened.transform.LookAt (Camera.main.transform.position);

		FocusButtonBehaviour button_no = this.opened.transform.Find("ButtonNo").gameObject.GetComponent<FocusButtonBehaviour>();

		if (button_no != null) 
		{
			button_no.on_pressed_action = (go) => 
			{
				this.on_download_cancel();
			};

			var inner_button_no = button_no.gameObject.GetComponentInChildren<Button> ();
			inner_button_no.gameObject.SetInstance<ElsatorProgress> (this, false);
		}

        GameObject downloas_slider_object = this.opened.transform.Find("download_slider").gameObject;
        if (downloas_slider_object != null)
        {
            this.download_slider = downloas_slider_object.GetComponent<UnityEngine.UI.Slider>();
            this.download_slider.value = 0;
        }
        else
        {
            Debug.LogError("download_slider_object is null");
        }

        this.text = this.opened.transform.Find("Text").gameObject.GetComponent<UnityEngine.UI.Text>();

        if (this.text != null)
        {
            // The placeholders show dashes until open supplies counts.
            this.text.text = ElsatorBranding.get_text(89, true)
                .Replace("{{total_count}}", "-")
                .Replace("{{count}}", "-")
                .Replace("{{percent}}", "-");
        }
        else
        {
            Debug.LogError("text is null");
        }


        // The panel is built hidden; open shows it only when downloads are needed.
        this.opened.SetActive (false);
    }

    void on_download_cancel()
    {        
        // Cancels only this panel's URLs, then hides the panel and calls on_cancel.
        Core.get_instance().cache_file_manager.cancel(this.urls);

        this.close();

		if (this.on_cancel != null) 
		{
			this.on_cancel ();
		}
	}

    public void on_focus_button_pressed(GameObject go)
    {
        this.on_cancel();
    }

	public void destroy()
	{		
		if (this.opened != null) 
		{
			GameObject.Destroy (this.opened);
			// Clearing opened makes later open and close calls do nothing.
			this.opened = null;
		}
	}
}
