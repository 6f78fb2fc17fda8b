using System;
using RTLService;
using UnityEngine;

public class ArabicTextUtil
{
	public ArabicTextUtil ()
	{
	}


	/// <summary>
	/// Converts the text.
	/// </summary>
	/// <returns>The text.</returns>
	/// <param name="text">Text to be converted.</param>
	/// <param name="numberFormat">Digit number format. Possible values are ENGLISH, CONTEXT, ARABIC, and PERSIAN</param>
	/// <param name="isLtrText">Determines if the given text is mostly left-to-right or right-to-left. Pass true if the text is, surprisingly, left-to-right text.</param>
	/// <param name="wordWrapBias">The wordwrap bias to be used for offsetting labelWidth when word wrapping. This is optional and if not set, the default is 300. This is only for word-wrap to work properly AND the text should not have any new-line character.</param>
	public static string get_text(string text, RTL.NumberFormat numberFormat = RTL.NumberFormat.CONTEXT, bool isLtrText = false, int wordWrapBias = 300)
	{
		string convertedText = string.Empty;
		try {
			// If there are newlines, word-wrap every line.
			if (text.Contains("\n"))
			{
				string[] lines = text.Split('\n');
				foreach (string line in lines)
				{
					string convertedLine = RTL.ConvertWordWrap(line, wordWrapBias, null, numberFormat, isLtrText);
					// Every line, including the last, gets a newline appended, so the result
					// always ends with one.
					convertedText += convertedLine + '\n';
				}
			}
			else
			{
				convertedText = RTL.ConvertWordWrap(text, wordWrapBias, null, numberFormat, isLtrText);
			}
		} catch(TypeInitializationException e){
			// A failing static initializer in RTL arrives wrapped, so the inner exception is
			// logged to show the real cause.
			Debug.Log(e.InnerException.ToString());
		}catch (Exception e) {
			Debug.Log (e.ToString());
		}
		// On any exception, including null text, this returns whatever was converted so far,
		// possibly empty.
		return convertedText;
	}

}
