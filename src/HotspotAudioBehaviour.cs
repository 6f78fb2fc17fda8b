/*
 * Keeps this object's AudioSource in step with the hotspot assigned to it. Each frame it clears
 * the hotspot when it is gone, or when it is not sticky and the global hotspot visibility has
 * faded to zero. It then starts the new hotspot's audio if the hotspot has changed.
 */
using UnityEngine;

public class HotspotAudioBehaviour : MonoBehaviour
{
	AudioSource audio_source;

	public ElsatorHotspot hotspot;
	
	/// <summary>
	/// The hotspot whose audio was last set up; comparing against it makes play_audio act once per
	/// change rather than every frame.
	/// </summary>
	ElsatorHotspot last_hotspot;

	void Start()
	{
		audio_source = gameObject.GetComponent<AudioSource>();
	}

	void Update()
	{
		// With no AudioSource on the object, the behaviour does nothing.
		if(audio_source)
		{
			if(hotspot == null || (!hotspot.stick && Core.get_instance().hotspot_visiblity <= 0))
			{
				clear();
			}

			play_audio();
		}
	}

	public void play_audio()
	{
		if(audio_source != null && hotspot != last_hotspot)
		{
			last_hotspot = hotspot;
			// The previous hotspot's clip goes with it, so the new hotspot's audio can be assigned.
			audio_source.clip = null;
			audio_source.Stop();
			
			// With commentary off, the old clip is still stopped, but nothing new is assigned.
			if(Core.get_instance().audio_commentary)
			{
				audio_source.loop = false;

				if(hotspot != null && hotspot.audio != null)
				{
					hotspot.audio.assign_audio(audio_source);
				}
			}
		}
	}

	/// <summary>
	/// Resets both hotspot fields together, so the next play_audio sees no change and leaves the
	/// source silent.
	/// </summary>
	public void clear()
	{
		hotspot = null;
		last_hotspot = null;
		audio_source.clip = null;
		audio_source.Stop();
	}
}
