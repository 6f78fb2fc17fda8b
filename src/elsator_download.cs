/*
 * A download screen. On start it sets up events, resets the scene's download slider to zero, then
 * goes through the data manager's file list.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using Parse;

public class elsator_download : elsator_base
{
	Slider download_slider;

	public override void on_start()
	{
		base.on_start();
		init_events();
		init_ui();
		start_download();
	}

	void init_events()
	{
	}

	void init_ui()
	{
		// The scene needs an object named download_slider with a Slider, or this throws.
		download_slider = GameObject.Find("download_slider").GetComponent<Slider>();
		download_slider.value = 0;
	}

	void start_download()
	{
		foreach(ElsatorFile file in DataManager.get_instance().files)
		{
		}
	}
}
