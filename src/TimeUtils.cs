/*
 * Clock in milliseconds, taken modulo 10^9 to fit an int, so it wraps about every 11.6 days.
 */
using UnityEngine;
using System;

public class TimeUtils {
	public static int now_in_milliseconds() {
		return (int)(DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond % 1000000000L);
	}
	public static int elapsed_in_milliseconds(int from_time_in_milliseconds) {
		return (int)(now_in_milliseconds() - from_time_in_milliseconds);
	}
}
