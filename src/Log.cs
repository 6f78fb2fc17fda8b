/*
 * Records head-tracking samples while media plays and uploads them as one JSON file. logging_start
 * stores the scene objects and, unless a session is already running, creates a fresh static Log
 * from the media's details. LogUpdateBehaviour's LateUpdate drives logging_update, which adds a
 * Sample at most every logging_interval milliseconds. logging_complete ends the session and
 * uploads it: the JSON is written locally, sent through AWSUtils under a yyyyMM/dd/user/project
 * path, and the log is then dropped. loggin_generate draws the samples as white dots on a 256×128
 * texture.
 */
using UnityEngine;
using System.Collections.Generic;
using simple_json;
using System;

public class LogUpdateBehaviour : MonoBehaviour
{
    void LateUpdate()
    {
        Log.logging_update(); 
    }
}

public class Log
{
    /// <summary>
    /// The one session shared by all the static methods; its instance fields are what gets
    /// serialised on upload.
    /// </summary>
    static Log logging = new Log();

    static bool is_logging_started = false;

    public List<Sample> samples = new List<Sample>();
    public string user = string.Empty;
    public string project = string.Empty;
    public string media = string.Empty;
    public int created_at = 0;
    public string date = string.Empty;
    /// <summary>
    /// Read when each Log is constructed.
    /// </summary>
    public string uuid = SystemInfo.deviceUniqueIdentifier;
    public ElsatorFile file;
    public bool streaming = false;


    /// <summary>
    /// Sample times are milliseconds since this moment.
    /// </summary>
    static int start_logged_time = 0;
    static int last_logged_time = -1;
    static int logging_interval = 500;

    static GameObject root_object;
    static GameObject head_object;
    static ElravexHead head_component = null;

    public Log()
    {

    }

    /// <summary>
    /// The scene objects are replaced on every call, even while a session runs, so sampling moves
    /// to the new objects without resetting the log.
    /// </summary>
    public static void logging_start(GameObject root_object, GameObject head_object, ElravexHead head_component, ElsatorMedia media)
    {
        Log.root_object = root_object;
        Log.head_object = head_object;
        Log.head_component = head_component;

        if (!is_logging_started)
        {
            logging = new Log();
            logging.user = media.user;
            logging.project = media.project;
            logging.media = media._id;
            logging.file = media.file;
            logging.streaming = media.streaming;
            logging.created_at = DateUtils.to_unixtime(System.DateTime.UtcNow);
            logging.date = DateUtils.to_compact_date_string(System.DateTime.UtcNow);
            start_logged_time = TimeUtils.now_in_milliseconds();
            last_logged_time = TimeUtils.now_in_milliseconds();
            is_logging_started = true;
        }
    }

    public static void logging_update()
    {
        if (!is_logging_started)
        {
            return;
        }
        if (logging == null)
        {
            return;
        }
        if (root_object == null || head_object == null)
        {
            return;
        }
        // Measured from the previous sample, not from the start, so samples are at least 500 ms
        // apart and one late frame delays all later samples.
        int elapsed = TimeUtils.elapsed_in_milliseconds(last_logged_time);
        if (elapsed >= logging_interval)
        {
            last_logged_time = TimeUtils.now_in_milliseconds();

            // The head component's target, when present, is the direction source; otherwise the
            // head object is used.
            if (head_component != null && head_component.target != null)
            {
                logging.samples.Add(new Sample(TimeUtils.elapsed_in_milliseconds(start_logged_time), root_object.transform, head_component.target));
            }
            else
            {
                logging.samples.Add(new Sample(TimeUtils.elapsed_in_milliseconds(start_logged_time), root_object.transform, head_object.transform));
            }
        }
    }

    public static void logging_complete()
    {
        is_logging_started = false;
        logging_upload();
    }

    public static void logging_upload()
    {
        // With no samples nothing is written or sent, and the current log is kept.
        if (logging != null && logging.samples.Count > 0)
        {
            Debug.Log("====logging_upload====");
            DateTime now         = System.DateTime.UtcNow;
            string safe_datetime = DateUtils.to_safe_string(now);
            string local_file    = "head_tracking_log_" + safe_datetime + ".txt";
            string local_path    = file_io_unity.get_instance().get_unity_path(local_file);
            file_io_unity.get_instance().WriteText(local_path, JsonFill.instance_to_json_string(logging));

            string compact_date = DateUtils.to_compact_date_string(now);
            string directory_0  = compact_date.Substring(0, 6); // yyyyMM
            string directory_1  = compact_date.Substring(6, 2); // dd
            string directory_2  = logging.user;
            string directory_3  = logging.project;
            string remote_file  = safe_datetime + "_" + logging.media + "_" + SystemInfo.deviceUniqueIdentifier + ".txt";

            // Nested Path.Combine gives yyyyMM/dd/user/project/file, joined with the platform's
            // separator.
            string remote_path  = System.IO.Path.Combine(
                                    directory_0, System.IO.Path.Combine(
                                        directory_1, System.IO.Path.Combine(
                                            directory_2, System.IO.Path.Combine(
                                                directory_3, remote_file))));
            Debug.Log(remote_path);
            AWSUtils.get_instance().upload(local_path, remote_path);

            // After this, further uploads and loggin_generate do nothing until logging_start
            // creates a new log.
            logging = null;
        }
    }

    public static Texture2D loggin_generate()
    {
        if (logging != null && logging.samples.Count > 0)
        {
            // u spans the 256 columns and v the 128 rows. For example, u of 0.5 and v of 0.25 land
            // at pixel (128, 127 − 32) = (128, 95).
            int width  = 256;
            int height = 128;
            Texture2D head_track_log_texture = new Texture2D(width, height);
            // Every pixel is set to black first, so only sampled directions show.
            for (int j = 0; j < head_track_log_texture.height; ++j)
            {
                for (int i = 0; i < head_track_log_texture.width; ++i)
                {
                    head_track_log_texture.SetPixel(i, j, Color.black);
                }
            }
            foreach (Sample s in logging.samples)
            {
                // v is flipped because texture rows count upward: v of 0 is the top row, v of 1 the
                // bottom one.
                head_track_log_texture.SetPixel((int)(s.head_u * width), Mathf.Max(0, height - 1 - (int)(s.head_v * height)), Color.white);
            }
            head_track_log_texture.Apply();

            return head_track_log_texture;

        }
        return null;
    }
}
