using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays videos on objects with Easy Movie Texture (MediaPlayerCtrl), the backend branding level 272
/// "aaavr_compatible" selects.
/// </summary>
public class EasyMovieTextureManager
{
	protected static EasyMovieTextureManager instance = null;

	private List<MediaPlayerCtrl> players = new List<MediaPlayerCtrl>();

	private EasyMovieTextureManager() {}

	/// <summary>
	/// Plays path on target's renderer, reusing a player already on target. A looping video wraps
	/// to the start by itself and then calls the player's on_loop when a caller has set one. white
	/// and use_spatial change nothing with this backend: the player shows the previous texture until
	/// its first frame, and its sound is not routed to spatial audio.
	/// </summary>
	public GameObject load_and_play(string path, bool loop = true, bool autoplay = true, GameObject target = null, bool white = false, bool use_spatial = false)
	{
		MediaPlayerCtrl player = target.GetComponent<MediaPlayerCtrl>();
		if (player == null)
		{
			player = target.AddComponent<MediaPlayerCtrl>();
			players.Add(player);
		}

		Debug.Log("MediaPlayerCtrl " + path);
		player.m_TargetMaterial = new GameObject[] { target };
		player.m_bLoop = loop;
		player.m_bAutoPlay = autoplay;
		player.Load(path);
		return target;
	}

	/// <summary>
	/// Stops and removes every player this manager added.
	/// </summary>
	public void on_destroy()
	{
		foreach (MediaPlayerCtrl player in players)
		{
			if (player != null)
			{
				player.Stop();
				Object.Destroy(player);
			}
		}
		players.Clear();
	}

	public static EasyMovieTextureManager get_instance()
	{
		if (instance == null)
		{
			instance = new EasyMovieTextureManager();
		}
		return instance;
	}
}
