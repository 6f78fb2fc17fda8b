/*
 * Sends one analytics record per Log call. The record holds the current UTC time as unix time and
 * as a compact date string, plus the device identifier, and is posted as JSON to the Core
 * analytics URL with /activity appended. The post runs asynchronously, and its continuation only
 * writes the exception or the successful result to the Unity log.
 */
using System;
using simple_json;
using UnityEngine;

/// <summary>
/// https logging
/// </summary>
public class ApiAnalytics
{
    public class ApiAnalyticsObject
    {
        public int created_at = 1460552846;
        public string date = string.Empty;
        public string project = string.Empty;
        public string uuid = string.Empty;
        public string category = string.Empty;
        public string action = string.Empty;


        public ApiAnalyticsObject()
        {
            created_at = DateUtils.to_unixtime(System.DateTime.UtcNow);
            date = DateUtils.to_compact_date_string(System.DateTime.UtcNow);
            uuid = SystemInfo.deviceUniqueIdentifier;
            // Log never sets project, category or action, so records go out with these empty.
            category = string.Empty;
            action = string.Empty;
        }
    }
    
    /// <summary>
    /// Read on each call, so a changed analytics_url on the Core instance applies to the next Log
    /// call.
    /// </summary>
    static string end_point { get { return Core.get_instance().analytics_url + "/activity"; } }

    public ApiAnalytics() {}

    public static void Log()
    {
        var target = new ApiAnalyticsObject();

        HttpTask.post_json_async(end_point, simple_json.JsonFill.instance_to_json_string(target))
        .ContinueWith(t =>
        {
            // response of HttpTask
            if (t.Exception != null)
            {
                Debug.Log("Exception:" + t.Exception);
            }
            // Only a task that completed without fault has a Result to read.
            if (t.IsCompletedSuccessfully)
            {
                Debug.Log("Success" + t.Result);
            }
        }
        );
    }
}
