/*
 * Shows a download prompt with the total size; when accepted, it allows network downloads before
 * continuing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class ElsatorDialogDownload : ElsatorDialog
{		
	public int total_size;

	public ElsatorDialogDownload()
	{
	}

	public ElsatorDialogDownload (float u, float v, GameObject parent) : base(u, v, parent)
	{
	}
		
	public override void open(CacheFileRequest request, Action on_next, Action on_cancel)
	{
		// The size is in bytes: a total of 5242880 is shown as 5.0 in the branding text.
		this.total_size = request.total;

		this.on_next = on_next;
		this.on_cancel = on_cancel;

		// The text is filled only when the dialog becomes visible; a dialog that is already open
		// just receives the new callbacks.
		if (opened != null)
		{
			if (opened.activeSelf == false)
			{
				opened.SetActive (true);

				if (this.text != null) 
				{
					this.text.text = ElsatorBranding.get_text (88, true).Replace ("{{total_download_size}}", (this.total_size / 1024/ 1024f).ToString ("0.0"));
				}
			} 
		} 
	}

	public override void on_yes()
	{
		Core.get_instance ().cache_file_manager.accept_career_network ();

		base.on_yes ();
	}

	public override void on_no()
	{
		base.on_no ();
	}
}
