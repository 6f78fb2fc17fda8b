/*
 * Video playback controls on a canvas, acting on the active cinema's media player. Start registers
 * event callbacks for pause, play and seeking. It also finds the pause and play objects and the
 * slider, and creates a row of seek buttons. Each update shows either pause or play to match the
 * player's state and moves the slider to the playback position. Seek buttons carry their target
 * percentage in their object name. The seek callback parses that name back out.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using Parse;

public class canvas_video_control : canvas_base
{
	GameObject on_video_pause_object;
	GameObject on_video_play_object;
	Slider video_slider;

	public override void on_start()
	{
		base.on_start();
		init_events();
		init_ui();
	}

	void init_events()
	{
		// The event data is not used; the player is read fresh at the time of the event.
		EventManager.get_instance().add_callback("on_video_pause", (data) =>
		{
			if(elsator_cinema.active.active_media_player != null)
			{
				elsator_cinema.active.active_media_player.Pause();
			}
		});

		EventManager.get_instance().add_callback("on_video_play", (data) =>
		{
			if(elsator_cinema.active.active_media_player != null)
			{
				elsator_cinema.active.active_media_player.Play();
			}
		});

		// Callbacks are registered for every name from 0 to 99, so any name that init_seeks
		// produces has a handler.
		for(int i = 0 ; i < 100 ; i++)
		{
			EventManager.get_instance().add_callback("on_video_seek_"+i, (data) =>
			{
				on_video_seek(data);
			});
		}
	}

	void on_video_seek(System.Object data)
	{
		GameObject gameObject = data as GameObject;
		// The object name, minus its prefix, is the seek percentage: "on_video_seek_46" gives
		// 0.46.
		string s = gameObject.name.Replace("on_video_seek_", string.Empty);
		float ratio = float.Parse(s)/100.0f;
		seek(ratio);
	}	

	void seek(float ratio)
	{
		if(elsator_cinema.active.active_media_player != null)
		{
			// The ratio is applied to the duration in milliseconds, e.g. 0.46 of 120000 gives
			// 55200.
			float position_as_seconds = ratio*elsator_cinema.active.active_media_player.Info.GetDurationMs();
			elsator_cinema.active.active_media_player.Control.SeekFast(position_as_seconds);
		}
	}

	void init_ui()
	{
		on_video_pause_object = canvas_base_enstension.find_from_children(gameObject, "on_video_pause");
		on_video_play_object = canvas_base_enstension.find_from_children(gameObject, "on_video_play");
		// The slider must exist among the children, or this throws.
		video_slider = canvas_base_enstension.find_from_children(gameObject, "video_slider").GetComponent<Slider>();
		video_slider.value = 0;
		// Seek buttons are created after the lookups, under this same canvas object.
		init_seeks();
	}

	public override void on_update()
	{
		base.on_update();
		update_ui();
	}

	void update_ui()
	{
		// With no player, both buttons are hidden.
		if(elsator_cinema.active.active_media_player == null)
		{
			on_video_pause_object.SetActive(false);
			on_video_play_object.SetActive(false);
		}
		else if(elsator_cinema.active.active_media_player.Control != null && elsator_cinema.active.active_media_player.Info != null)
		{
			// A paused player shows the play button, and a playing one shows pause.
			if(elsator_cinema.active.active_media_player.Control.IsPaused())
			{
				on_video_pause_object.SetActive(false);
				on_video_play_object.SetActive(true);
			}
			else
			{
				on_video_pause_object.SetActive(true);
				on_video_play_object.SetActive(false);
			}

			// The slider runs from 0 to 1 as current time over duration.
			video_slider.value = elsator_cinema.active.active_media_player.Control.GetCurrentTimeMs()/elsator_cinema.active.active_media_player.Info.GetDurationMs();
		}
	}

	void init_seeks()
	{
		GameObject prefab = Resources.Load("Prefabs/canvas_element/on_video_seek") as GameObject;

		float width = 50.0f;
		float height = 50.0f;
		int count = 15;

		for(int i = 0 ; i < count ; i++)
		{
			GameObject instance = GameObject.Instantiate(prefab, gameObject.transform);
			RectTransform rectTransform = instance.GetComponent<RectTransform>();
			rectTransform.localPosition += new Vector3(height*i, 0.0f, 0.0f);
			// Names use 100*i/count truncated: with 15 buttons they are 0, 6, 13, 20 and so on up
			// to 93. Each sits 50 units further right than the one before.
			instance.name = "on_video_seek_"+(int)(100.0f*i/count);
		}
	}
}
