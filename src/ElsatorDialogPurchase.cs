/*
 * Shows a purchase prompt that inserts the price and currency into branding text; on yes, it
 * allows network downloads before the base dialog continues.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class ElsatorDialogPurchase : ElsatorDialog
{		
	public ElsatorDialogPurchase()
	{
	}

	public ElsatorDialogPurchase (float u, float v, GameObject parent) : base(u, v, parent)
	{
	}
		
	public void open(Action on_next, Action on_cancel, string price, string currency)
	{
		this.on_next = on_next;
		this.on_cancel = on_cancel;

		// The callbacks are replaced on every call, but the text is written only when the dialog
		// was hidden.
		if (opened != null)
		{
			if (opened.activeSelf == false)
			{
				opened.SetActive (true);

				if (this.text != null) 
				{
					this.text.text = ElsatorBranding.get_text (188, true)
						.Replace ("{{purchase_price}} ", price)
						.Replace ("{{purchase_currency}}", currency);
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
