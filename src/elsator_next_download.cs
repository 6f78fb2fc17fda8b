/*
 * A download screen for the active cache request. It hands the request's URLs to the cache file
 * manager and shows progress through a slider and branding text 89. Progress and completion
 * callbacks only store values. on_update draws them and moves to the next step once every started
 * download has finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class elsator_next_download : elsator_base
{
	Slider download_slider;
	Text text;

	List<string> urls = new List<string>();
	List<string> downloaded_urls = new List<string>();

	/// <summary>
	/// The number the cache manager actually started, which may be fewer than urls.Count;
	/// completion is measured against this.
	/// </summary>
	int urls_count_to_download = 0;
	float progress = 0;

	bool completed = false;
	/// <summary>
	/// Makes on_next run once, even though completed stays true.
	/// </summary>
	bool completed_executed = false;

    public override void on_start()
    {
        base.on_start();
        init_ui();
		init_events();
		init_download();
    }

	void on_next()
	{
		CacheFileRequest.active_request.on_next();
	}

	void init_ui()
	{
		download_slider = GameObject.Find("download_slider").GetComponent<Slider>();
		download_slider.value = 0;
		text = GameObject.Find("download_text").GetComponent<Text>();
	}

	void init_events()
	{
		EventManager.get_instance().add_callback("on_cancel", (d) =>
        {
            CacheFileRequest.active_request.on_cancel();
        });
	}

	void init_download()
	{
		urls = CacheFileRequest.active_request.urls;
		Debug.Log("init_download (urls):"+urls.Count);
		urls_count_to_download = Core.get_instance().cache_file_manager.start(urls, on_completed, on_progress);
		// When nothing needs downloading, the screen moves on at the first update.
		if(urls_count_to_download == 0)
        {
            completed = true;
        }
	}

	public override void on_update()
	{
		base.on_update();
		update_ui();
		update_state();
	}

	void update_ui()
	{
		if(download_slider != null)
		{
			download_slider.value = progress;
		}

		if(text != null)
		{
			int total_count = urls.Count;
			// Shows the item being downloaded, not the number finished, kept within the total:
			// with 3 URLs and 1 finished, it shows 2 of 3.
			int count = downloaded_urls.Count + 1;
			if(count > total_count)
			{
				count = total_count;
			}
			// Truncated, so a progress of 0.456 shows 45.
			int percent = (int)(progress*100);
			text.text = ElsatorBranding.get_text(89, true).Replace("{{total_count}}", total_count.ToString()).Replace("{{count}}", count.ToString()).Replace("{{percent}}", percent.ToString());
		}
	}

	void update_state()
	{
		if(completed && !completed_executed)
		{
			completed_executed = true;
            on_next();
		}
	}

	/// <summary>
	/// Using at least, not equals, lets repeated completions still finish the download.
	/// </summary>
	void on_completed(string url)
	{
		downloaded_urls.Add(url);
        if(downloaded_urls.Count >= urls_count_to_download)
        {
            completed = true;
        }
	}

	/// <summary>
	/// Only the latest progress value is kept.
	/// </summary>
	void on_progress(string url, float progress)
	{
		this.progress = progress;
	}
}
