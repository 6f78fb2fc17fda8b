// Stands in for RenderHeads' AVPro Video MediaPlayer (with the maker's on_loop and m_Loop_Manual): opens the
// file or URL on Start, reports Started / FirstFrameReady / FinishedPlaying / Error through Events, and plays
// a clock that advances with Time.deltaTime over the file's duration.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;

namespace RenderHeads.Media.AVProVideo
{
	public enum ErrorCode { None, LoadFailed }

	public interface IMediaControl
	{
		bool IsPlaying();
		bool IsPaused();
		float GetCurrentTimeMs();
		void SeekFast(float timeMs);
	}

	public interface IMediaInfo
	{
		float GetDurationMs();
		int GetVideoWidth();
		int GetVideoHeight();
	}

	public class MediaPlayerEvent
	{
		public enum EventType { Started, FirstFrameReady, FinishedPlaying, Error }

		readonly List<UnityAction<MediaPlayer, EventType, ErrorCode>> listeners = new List<UnityAction<MediaPlayer, EventType, ErrorCode>>();

		public void AddListener(UnityAction<MediaPlayer, EventType, ErrorCode> listener)
		{
			listeners.Add(listener);
		}

		internal void Invoke(MediaPlayer player, EventType type, ErrorCode code)
		{
			foreach (UnityAction<MediaPlayer, EventType, ErrorCode> listener in listeners.ToArray()) {
				listener(player, type, code);
			}
		}
	}

	public class MediaPlayer : MonoBehaviour
	{
		public enum FileLocation { AbsolutePathOrURL, RelativeToStreamingAssetsFolder }

		public FileLocation m_VideoLocation = FileLocation.RelativeToStreamingAssetsFolder;
		public string m_VideoPath;
		/// <summary>Plays as soon as the video is open; otherwise it opens and waits for Play().</summary>
		public bool m_AutoStart = true;
		/// <summary>Native loop: the clock wraps at the end and FinishedPlaying is not reported.</summary>
		public bool m_Loop = false;
		/// <summary>The maker's addition: the loop the app wants, done by its FinishedPlaying handler.</summary>
		public bool m_Loop_Manual = false;
		/// <summary>The maker's addition: called by the app's FinishedPlaying handler instead of rewinding.</summary>
		public Action<MediaPlayer> on_loop;

		MediaPlayerEvent events;
		VideoStream stream;
		bool started, first_frame;
		internal Texture2D texture;

		public MediaPlayerEvent Events { get { return events ?? (events = new MediaPlayerEvent()); } }

		/// <summary>Null until the video is open, as with the real player.</summary>
		public IMediaControl Control { get { return is_open ? stream : null; } }
		public IMediaInfo Info { get { return is_open ? stream : null; } }

		bool is_open { get { return stream != null && stream.opened == true; } }

		void Start()
		{
			if (!string.IsNullOrEmpty(m_VideoPath)) {
				string path = m_VideoLocation == FileLocation.RelativeToStreamingAssetsFolder ? Path.Combine(Application.streamingAssetsPath, m_VideoPath) : m_VideoPath;
				stream = VideoStream.open(path);
			}
		}

		void Update()
		{
			if (stream == null) {
				return;
			}
			if (stream.opened == null) {
				return;
			}
			if (stream.opened == false) {
				Debug.Log("[AVPro Video] cannot open " + stream.path);
				stream = null;
				Events.Invoke(this, MediaPlayerEvent.EventType.Error, ErrorCode.LoadFailed);
				return;
			}
			if (!started) {
				if (m_AutoStart) {
					Play();
				}
				return;
			}
			if (!first_frame) {
				first_frame = true;
				texture = stream.create_texture();
				Events.Invoke(this, MediaPlayerEvent.EventType.FirstFrameReady, ErrorCode.None);
			}
			if (stream.advance(Time.deltaTime)) {
				if (m_Loop) {
					stream.time_ms = 0;
					stream.playing = true;
				} else {
					Events.Invoke(this, MediaPlayerEvent.EventType.FinishedPlaying, ErrorCode.None);
				}
			}
		}

		public void Play()
		{
			if (is_open) {
				stream.playing = true;
				if (!started) {
					started = true;
					Events.Invoke(this, MediaPlayerEvent.EventType.Started, ErrorCode.None);
				}
			}
		}

		public void Pause()
		{
			if (is_open) {
				stream.playing = false;
			}
		}

		/// <summary>Pauses where it is, as the desktop player's Stop does.</summary>
		public void Stop()
		{
			Pause();
		}

		public void Rewind(bool pause)
		{
			if (is_open) {
				stream.time_ms = 0;
				if (pause) {
					stream.playing = false;
				}
			}
		}

		public void CloseVideo()
		{
			stream = null;
			texture = null;
			started = first_frame = false;
		}
	}
}
