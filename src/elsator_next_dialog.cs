/*
 * A dialog that asks before downloading over the network. It shows branding text 88 with the total
 * download size in megabytes. On yes it accepts the network and continues the active cache
 * request; on no it cancels the request.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class elsator_next_dialog : elsator_base
{
	Text text;

    public override void on_start()
    {
        base.on_start();
        init_ui();
		init_events();
    }

	void init_ui()
	{
		// The scene needs an object named dialog_text; if it is missing, this line throws before
		// the null check below.
		text = GameObject.Find("dialog_text").GetComponent<Text>();

		if(text != null)
		{
			// The total is in bytes and is shown in MB to one decimal: 52428800 gives "50.0".
			text.text = ElsatorBranding.get_text(88, true).Replace("{{total_download_size}}", (CacheFileRequest.active_request.total/1024/1024.0f).ToString("0.0"));
		}
	}

	void init_events()
	{
		EventManager.get_instance().add_callback("on_network_on", (d) =>
        {
            // Acceptance is recorded before the request continues.
            Core.get_instance().cache_file_manager.accept_career_network();
			CacheFileRequest.active_request.on_next();
        });

        EventManager.get_instance().add_callback("on_network_off", (d) =>
        {
            CacheFileRequest.active_request.on_cancel();
        });
	}
}
