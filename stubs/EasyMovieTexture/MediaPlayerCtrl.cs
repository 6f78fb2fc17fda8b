// Stands in for Easy Movie Texture's MediaPlayerCtrl (with the maker's on_ready and on_loop): loads the file
// or URL in the background, shows its frames on m_TargetMaterial's renderers and plays a clock that advances
// with Time.deltaTime over the file's duration.
using System;
using System.IO;
using RenderHeads.Media.AVProVideo;
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
	public enum MEDIAPLAYER_STATE { NOT_READY, READY, END, PLAYING, PAUSED, STOPPED, ERROR }

	/// <summary>A URL, an absolute path, or a path relative to the streaming assets folder.</summary>
	public string m_strFileName;
	public GameObject[] m_TargetMaterial;
	public bool m_bAutoPlay = true;
	public bool m_bLoop = false;
	/// <summary>The maker's addition: called once the video is open.</summary>
	public Action<MediaPlayerCtrl> on_ready;
	/// <summary>The maker's addition: called each time a looping video wraps to the start.</summary>
	public Action<MediaPlayerCtrl> on_loop;

	VideoStream stream;
	MEDIAPLAYER_STATE state = MEDIAPLAYER_STATE.NOT_READY;

	void Start()
	{
		if (stream == null && !string.IsNullOrEmpty(m_strFileName)) {
			Load(m_strFileName);
		}
	}

	public void Load(string path)
	{
		m_strFileName = path;
		state = MEDIAPLAYER_STATE.NOT_READY;
		stream = VideoStream.open(path.Contains("://") || Path.IsPathRooted(path) ? path : Path.Combine(Application.streamingAssetsPath, path));
	}

	void Update()
	{
		if (stream == null) {
			return;
		}
		if (state == MEDIAPLAYER_STATE.NOT_READY) {
			if (stream.opened == null) {
				return;
			}
			if (stream.opened == false) {
				Debug.Log("[Easy Movie Texture] cannot open " + stream.path);
				state = MEDIAPLAYER_STATE.ERROR;
				return;
			}
			state = MEDIAPLAYER_STATE.READY;
			Texture2D texture = stream.create_texture();
			foreach (GameObject target in m_TargetMaterial ?? new GameObject[0]) {
				if (target != null && target.GetComponent<Renderer>() != null) {
					target.GetComponent<Renderer>().material.mainTexture = texture;
				}
			}
			if (on_ready != null) {
				on_ready(this);
			}
			if (m_bAutoPlay) {
				Play();
			}
			return;
		}
		if (stream.advance(Time.deltaTime)) {
			if (m_bLoop) {
				stream.time_ms = 0;
				stream.playing = true;
				if (on_loop != null) {
					on_loop(this);
				}
			} else {
				state = MEDIAPLAYER_STATE.END;
			}
		}
	}

	/// <summary>Before the video is ready this makes it play once ready; after the end it starts over.</summary>
	public void Play()
	{
		if (state == MEDIAPLAYER_STATE.NOT_READY) {
			m_bAutoPlay = true;
		} else if (state != MEDIAPLAYER_STATE.ERROR) {
			if (state == MEDIAPLAYER_STATE.END) {
				stream.time_ms = 0;
			}
			stream.playing = true;
			state = MEDIAPLAYER_STATE.PLAYING;
		}
	}

	public void Pause()
	{
		if (state == MEDIAPLAYER_STATE.PLAYING) {
			stream.playing = false;
			state = MEDIAPLAYER_STATE.PAUSED;
		}
	}

	/// <summary>Stops and rewinds; Play starts from the beginning.</summary>
	public void Stop()
	{
		if (is_ready) {
			stream.playing = false;
			stream.time_ms = 0;
			state = MEDIAPLAYER_STATE.STOPPED;
		}
	}

	public void SeekTo(int ms)
	{
		if (is_ready) {
			stream.SeekFast(ms);
		}
	}

	bool is_ready { get { return state != MEDIAPLAYER_STATE.NOT_READY && state != MEDIAPLAYER_STATE.ERROR; } }

	public int GetVideoWidth() { return is_ready ? stream.width : 0; }
	public int GetVideoHeight() { return is_ready ? stream.height : 0; }
	public MEDIAPLAYER_STATE GetCurrentState() { return state; }
}
