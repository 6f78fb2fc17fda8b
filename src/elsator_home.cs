

/*
 * Home screen: on start it turns off VR rendering on Cardboard QR devices, stops music, resets
 * settings, then runs overridable UI and event setup; by default on_start_vr starts the active
 * media.
 */
using UnityEngine;
using UnityEngine.UI;

using Parse;

public class elsator_home : elsator_base
{
	public override void on_start()
	{
		if (Core.get_instance().is_support_google_cardboard_qr_code())
		{
			UnityEngine.VR.VRSettings.enabled = false;
		}
		base.on_start();
		stop_music();

		Core.get_instance().reset_settings();

		init_ui();
		init_events();
	}

	public override void on_finish()
	{
		base.on_finish();
	}
	
	protected virtual void init_ui()
	{
	}

	protected virtual void init_events()
	{
		EventManager.get_instance().add_callback("on_start_vr", (object d) => {
			ElsatorMedia.start(ElsatorMedia.active_media);
		});
	}
}
