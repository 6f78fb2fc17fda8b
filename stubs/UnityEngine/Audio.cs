// Part of the Unity engine stand-in: AudioSource and AudioClip (playback is timed, nothing is heard).
using System;

namespace UnityEngine
{
	public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

	public class AudioClip : Object
	{
		[NonSerialized] internal float len;
		[NonSerialized] internal AudioDataLoadState state = AudioDataLoadState.Loaded;
		public float length => len;
		public AudioDataLoadState loadState => state;

		/// <summary>A clip from file bytes; the length is read from a WAV header (other formats: 0).</summary>
		internal static AudioClip from_bytes(string name, byte[] b)
		{
			var clip = new AudioClip { name = name };
			if (b == null || b.Length < 12) { clip.state = AudioDataLoadState.Failed; return clip; }
			if (b[0] == 'R' && b[1] == 'I' && b[2] == 'F' && b[3] == 'F')
			{
				int rate = 0;
				for (int i = 12; i + 8 <= b.Length;)
				{
					int size = BitConverter.ToInt32(b, i + 4);
					string id = System.Text.Encoding.ASCII.GetString(b, i, 4);
					if (id == "fmt " && i + 16 <= b.Length) rate = BitConverter.ToInt32(b, i + 16);
					if (id == "data" && rate > 0) { clip.len = (float)Math.Min(size, b.Length - i - 8) / rate; break; }
					i += 8 + size + (size & 1);
				}
			}
			return clip;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float spatialBlend;
		float v = 1;
		/// <summary>Clamped to 0..1, as Unity does.</summary>
		public float volume { get => v; set => v = Mathf.Clamp01(value); }
		public bool loop, spatialize, playOnAwake = true;
		[NonSerialized] float started_at = -1, paused_pos = -1;

		float position
		{
			get
			{
				if (started_at < 0) return paused_pos < 0 ? 0 : paused_pos;
				float p = Time.realtimeSinceStartup - started_at;
				float len = clip == null ? 0 : clip.length;
				return loop && len > 0 ? p % len : Math.Min(p, len);
			}
		}
		/// <summary>True from Play until the clip's length has elapsed (always, while looping).</summary>
		public bool isPlaying => started_at >= 0 && clip != null && (loop || Time.realtimeSinceStartup - started_at < clip.length);
		public float time
		{
			get => position;
			set { if (started_at >= 0) started_at = Time.realtimeSinceStartup - value; else paused_pos = value; }
		}
		public void Play() { if (clip == null) return; started_at = Time.realtimeSinceStartup - (paused_pos < 0 ? 0 : paused_pos); paused_pos = -1; }
		public void Stop() { started_at = -1; paused_pos = -1; }
		public void Pause() { if (started_at < 0) return; paused_pos = position; started_at = -1; }
		internal override void on_awake() { if (playOnAwake && enabled) Play(); }

		/// <summary>Plays the clip from a temporary "One shot audio" object, destroyed when the clip ends.</summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => PlayClipAtPoint(clip, position, 1);
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
		{
			var go = new GameObject("One shot audio");
			go.transform.position = position;
			var s = go.AddComponent<AudioSource>();
			s.clip = clip;
			s.volume = volume;
			s.spatialBlend = 1;
			s.Play();
			Object.Destroy(go, clip.length);
		}
	}
}
