// Stands in for the TBE (Two Big Ears) spatial audio plugin: the decoder component that plays a spatial
// audio file from the streaming assets folder, and the engine call that receives the listener orientation.
using System.IO;
using UnityEngine;

namespace TBE
{
	public enum TriggerType { None, Start }

	public struct TBVector3
	{
		public float x, y, z;

		public void set(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	public static class PInvAudioEngine
	{
		public static TBVector3 listener_forward, listener_up;

		public static void setListenerOrientation(TBVector3 forward, TBVector3 up)
		{
			listener_forward = forward;
			listener_up = up;
		}
	}

	/// <summary>
	/// Loads streamingAsset on Start when loadTriggerType is Start and plays it then when playTriggerType is
	/// Start, or on play(). Its clock advances with time until setExternalClockInMs hands it to the caller.
	/// </summary>
	public class TBSpatDecoder : MonoBehaviour
	{
		public string streamingAsset;
		public TriggerType loadTriggerType = TriggerType.Start;
		public TriggerType playTriggerType = TriggerType.Start;

		bool loaded, playing, external_clock;
		float time_ms;

		void Start()
		{
			if (loadTriggerType == TriggerType.Start) {
				load();
				playing = loaded && playTriggerType == TriggerType.Start;
			}
		}

		void Update()
		{
			if (playing && !external_clock) {
				time_ms += Time.deltaTime * 1000f;
			}
		}

		void load()
		{
			string path = Path.Combine(Application.streamingAssetsPath, streamingAsset ?? string.Empty);
			loaded = File.Exists(path);
			if (!loaded) {
				Debug.Log("[TBE] cannot load " + path);
			}
		}

		public void play()
		{
			if (!loaded) {
				load();
			}
			playing = loaded;
		}

		public void stop()
		{
			playing = false;
			time_ms = 0;
		}

		public void setExternalClockInMs(float ms)
		{
			external_clock = true;
			time_ms = ms;
		}
	}
}
