/*
 * Formats a DateTime's second and millisecond as debug text; the millisecond is not zero-padded,
 * so 7 s 5 ms gives "7.5 ".
 */
using System;

public static class DateTimeExtension {

	public static string debug_second_ms_string(this DateTime dt) {
		return dt.Second.ToString () + "." + dt.Millisecond.ToString () + " ";
	}

}
