/*
 * Logs the device language and derives the local UTC offset in whole hours from a fixed winter
 * reference time.
 */
using UnityEngine;
using System;

public class GlobalizationUtils {
	public static void debug_print(){
		Debug.Log(Application.systemLanguage);
	}

	public static int get_timezone_value(){
		var t1 = new DateTime(2015, 1, 1, 0, 0, 0);
		var t2 = t1.ToUniversalTime ();
		// Duration() drops the sign, so UTC+9 and UTC-9 both give 9. The int cast truncates, so an
		// offset of 5.5 hours becomes 5.
		return (int)(t2 - t1).Duration ().TotalHours;
	}
}
