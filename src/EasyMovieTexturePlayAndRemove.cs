/*
 * Plays a movie on this object when it starts and destroys the object once the timeout has passed.
 * Start begins playback and records the start time. Each Update then compares the elapsed
 * milliseconds against the timeout.
 */
using UnityEngine;

public class EasyMovieTexturePlayAndRemove : MonoBehaviour
{
	public string path = "MerlinIntro.mp4";
	public bool correct_ratio = true;
	/// <summary>
	/// Milliseconds before the object is destroyed; zero or less turns the timeout off.
	/// </summary>
	public int timeout = 6000;

	bool is_timeout;
	int start_time;

	void Start()
	{
		play_movie();
		init_timeout();
	}

	void Update()
	{
		update_timeout();
	}

	void play_movie()
	{
		EasyMovieTextureManager.get_instance().load_and_play(path, true, true, gameObject, false, false);
		if(correct_ratio)
		{
			// Stretches x to the screen's aspect ratio, e.g. 1920/1080 gives 1.78.
			gameObject.transform.localScale = new Vector3((float)Screen.width/(float)Screen.height, 1.0f, 1.0f);
		}
		gameObject.transform.localRotation = Quaternion.identity;
	}

	void on_timeout()
	{
		GameObject.Destroy(gameObject);
	}

	void init_timeout()
    {
        is_timeout = false;
        start_time = TimeUtils.now_in_milliseconds();
    }

    void update_timeout()
    {
        // is_timeout makes the destroy happen once, even though Update can run again before the
        // object is gone.
        if(!is_timeout && timeout > 0 && TimeUtils.elapsed_in_milliseconds(start_time) > timeout)
        {
            on_timeout();
            is_timeout = true;
        }
    }
}
