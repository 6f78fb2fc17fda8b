/*
 * Converts DateTime values to and from fixed text patterns, and to whole seconds since 1970-01-01.
 * Formatting uses the current culture while parsing uses the invariant culture. Only format and
 * safe_format have a matching parse method; the two date-only patterns are output-only.
 */
using System;

public class DateUtils
{
    // predefined formats
    static string format = "yyyy/MM/dd HH:mm:ss";
    static string safe_format = "yyyyMMdd-HH-mm-ss";
    static string safe_date_format = "yyyy-MM-dd";
    static string compact_date_format = "yyyyMMdd";

    public static string to_string(DateTime datetime)
    {
        return datetime.ToString(format);
    }

    public static DateTime from_string(string datetime_string)
    {
        // ParseExact throws FormatException unless the text matches the pattern exactly, e.g.
        // "2015/01/02 03:04:05" parses but "2015-01-02 03:04:05" throws.
        return DateTime.ParseExact(datetime_string, format, System.Globalization.DateTimeFormatInfo.InvariantInfo, System.Globalization.DateTimeStyles.None);
    }

    public static string to_safe_string(DateTime datetime)
    {
        return datetime.ToString(safe_format);
    }

    public static DateTime from_safe_string(string datetime_string)
    {
        return DateTime.ParseExact(datetime_string, safe_format, System.Globalization.DateTimeFormatInfo.InvariantInfo, System.Globalization.DateTimeStyles.None);
    }

    public static string to_safe_date_string(DateTime datetime)
    {
        return datetime.ToString(safe_date_format);
    }

    public static string to_compact_date_string(DateTime datetime)
    {
        return datetime.ToString(compact_date_format);
    }

    public static int to_unixtime(DateTime datetime)
    {
        // The subtraction ignores DateTime.Kind, so a local time is measured as if it were UTC.
        TimeSpan t = (datetime - new DateTime(1970, 1, 1));
        // The int cast drops fractional seconds, e.g. 1970-01-01 00:01:40.9 gives 100.
        int secondsSinceEpoch = (int)t.TotalSeconds;
        return secondsSinceEpoch;
    }
}
