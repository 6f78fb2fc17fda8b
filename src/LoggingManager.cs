/*
 * Collects viewer events into a batch, posts it to the logging API about once a second, and polls
 * a remote API for instructions that can switch scenes. After init, execute starts a new batch on
 * start_viewer. It stores events whose name is in event_types and whose data is a LogData. update,
 * called regularly, calls submit at most once per interval_time. submit serialises and clears the
 * batch before posting it, and every fifth call asks the remote API for instructions, acting on
 * the first one not yet used. question_answer posts a single answer at once. One lazily created
 * instance holds all this state.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using simple_json;

/// <summary>
/// LoggingManager Class.
/// </summary>
public class LoggingManager
{
    /// <summary>
    /// enum list for event_type.
    /// </summary>
    public enum event_types
    {
        start_viewer,
        exit_viewer,
        scene_object_loaded,
        scene_texture_loaded,
        scene_ready_completed,
        scene_blind_image_loaded,
        scene_blind_image_skip,
        scene_shown,
        scene_video_play,
        scene_video_playing,
        scene_video_ended,
        hotspot_selected,
        hotspot_video_play,
        hotspot_video_playing,
        hotspot_video_ended,
        link_selected,
        action_selected,
        vision_grid_changed,
    };

    /// <summary>
    /// LoggingManager singleton settings.
    /// </summary>
    protected static LoggingManager instance = null;
    /// <summary>
    /// Set by init; until then execute drops every event, including start_viewer.
    /// </summary>
    private bool initialized;
    /// <summary>
    /// The event_types names as strings, filled by init and used to check event_name.
    /// </summary>
    private List<string> event_type_list;

    /// <summary>
    /// storage for saving LogData 
    /// </summary>
    public LogStorage storage;
    /// <summary>
    /// Kept here so start can copy it into each new LogStorage.
    /// </summary>
    private string enduser_id = string.Empty;
    /// <summary>
    /// Stays -1 until start runs, and update does nothing while it is -1.
    /// </summary>
    private int start_time = -1;
    private int last_updated_time = -1;
    /// <summary>
    /// Milliseconds between submit calls from update.
    /// </summary>
    private int interval_time = 1000;
    private int started_at = -1;
    /// <summary>
    /// Counts every submit call, including those that return early; each fifth call also polls for
    /// instructions.
    /// </summary>
    private int submit_count = 0;

    /// <summary>
    /// Instruction ids already acted on, so each remote instruction runs once per viewing; start
    /// clears the list.
    /// </summary>
    public List<string> used_instruction_ids = new List<string>();
    /// <summary>
    /// The batch posted to the logging API: identifiers plus the events gathered since the last
    /// submit. partial_viewing_id is made once per storage, so it stays the same from one start to
    /// the next.
    /// </summary>
    public class LogStorage
    {
        /// <summary>
        /// submit fills package_hash, viewing_id and user_id just before each post.
        /// </summary>
        public string package_hash = string.Empty;
        public string viewing_id = string.Empty;
        public string partial_viewing_id = string.Empty;
        public string enduser_id = string.Empty;
        public string user_id = string.Empty;
        public List<Log> log_list = new List<Log>();

        public LogStorage()
        {
            partial_viewing_id = generate_viewing_id();
        }

        public void add(Log log)
        {
            log_list.Add(log);
        }

        public void clear()
        {
            log_list.Clear();
        }

        /// <summary>
        /// submission should be done when log list has datas.
        /// </summary>
        /// <returns></returns>
        public bool submit_required()
        {
            if (log_list.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Ignored when no app config is loaded, which leaves enduser_id empty.
        /// </summary>
        public void set_enduser_id(string enduser_id)
        {
            if (ConfigManager.get_instance().app_config == null) return;

            this.enduser_id = enduser_id;
        }

        /// <summary>
        /// create uniq number to submit log data in the group at once.
        /// </summary>
        /// <returns></returns>
        public string generate_viewing_id()
        {
            string result = create_random_string(10);
            Debug.Log("==new_viewing_id: " + result);
            return result;
        }

        /// <summary>
        /// Each of the len characters comes from 26 lowercase letters and 10 digits, so 10
        /// characters give 36^10 possible ids.
        /// </summary>
        private string create_random_string(int len)
        {
            string alphabet = "abcdefghijklmnopqrstuvwxyz0123456789";
            int kLogBase = alphabet.Length;

            string buffer = string.Empty;
            for (int i = 0; i < len; i++)
            {
                // Random.value can return 1.0, giving index 36, which wraps to the first symbol.
                buffer += alphabet[(int)Mathf.Floor((UnityEngine.Random.value * kLogBase)) % kLogBase];
            }
            return buffer;
        }
    }

    /// <summary>
    /// One entry in log_list; store sets log_type to "event" and elapsed_time to milliseconds since
    /// start.
    /// </summary>
    public class Log
    {
        public LogData data;
        public int elapsed_time = -1;
        public string log_type = "event";
        public Log()
        {

        }
    }

    public class LogData
    {
        public string event_type = string.Empty;
        public string scene_id = string.Empty;
        public string scene_hash = string.Empty;
        public string marker_id = string.Empty;
        public string marker_hash = string.Empty;
        public string marker_type = string.Empty;
        public int elapsed_time = -1;
        public float video_time = -1f;
        public LogDataVision vision = null;       

        public LogData()
        { }

        /// <summary>
        /// With a null media the scene fields stay empty and both times stay at -1.
        /// </summary>
        public LogData(string event_type, ElsatorMedia media)
        {
            this.event_type = event_type;
            if (media != null)
            {
                scene_id = media._id;
                scene_hash = media.hash;
                elapsed_time = media.get_elapsed_time();
                video_time = media.get_video_time();
            }
        }

        /// <summary>
        /// marker must not be null, but its media may be; a null media leaves the scene fields and
        /// times at their defaults.
        /// </summary>
        public LogData(string event_type, ElsatorBase3d marker)
        {
            this.event_type = event_type;
            // Strips the "Elsator" prefix from the runtime type name, so a ElsatorHotspot marker
            // logs marker_type "Hotspot".
            marker_type = marker.GetType().Name.Replace("Elsator", string.Empty);
            marker_id = marker._id;
            marker_hash = marker.hash;
            if (marker.media != null)
            {
                scene_id = marker.media._id;
                scene_hash = marker.media.hash;
                elapsed_time = marker.media.get_elapsed_time();
                video_time = marker.media.get_video_time();
            }
        }

        public LogData(string event_type, ElsatorMedia media, LogDataVision vision)
        {
            this.event_type = event_type;
            if (media != null)
            {
                scene_id = media._id;
                scene_hash = media.hash;
                elapsed_time = media.get_elapsed_time();
                video_time = media.get_video_time();
            }
            this.vision = vision;
        }

        public void debug_info()
        {
            string log = "==> " + this.event_type + " ";
            if (vision != null)
            {
                log += vision.key + " ";
            }
        }
    }

    public class LogDataVision
    {
        public string key = string.Empty;
        public int x_grid = 0;
        public int y_grid = 0;

        public LogDataVision()
        { }

        public LogDataVision(string key, int x_grid, int y_grid)
        {
            this.key = key;
            this.x_grid = x_grid;
            this.y_grid = y_grid;
        }
    }

    /// <summary>
    /// Request body for the instruction poll; viewing_id is package_hash, an underscore, then
    /// partial_viewing_id.
    /// </summary>
    public class RemoteOption
    {
        public string package_hash = string.Empty;
        public string viewing_id = string.Empty;


        public RemoteOption()
        {

        }
    }

    /// <summary>
    /// One item of the JSON list the remote API returns; submit reads only _id, code and media.
    /// </summary>
    public class EnduserInstruction
    {
        public string _id = string.Empty;
        public bool active = true;
        public string user = string.Empty;
        public string project = string.Empty;
        public string package_hash = string.Empty;
        public string viewing_id = string.Empty;
        public string code = string.Empty;
        public string media = string.Empty;

        public EnduserInstruction()
        {

        }
    }

    /// <summary>
    /// Body that question_answer posts to the answer API.
    /// </summary>
    public class QuestionAnswerOption
    {
        public string question_hash = string.Empty;
        public string timing = string.Empty;
        public string question_text = string.Empty;
        public string choice_key = string.Empty;
        public string choice_text = string.Empty;
        public string package_hash = string.Empty;
        public string viewing_id = string.Empty;
        public string enduser_id = string.Empty;

        public QuestionAnswerOption()
        {

        }
    }

    private LoggingManager() { }

    /// <summary>
    /// Must run before execute does anything.
    /// </summary>
    public void init()
    {
        event_type_list = new List<string>(Enum.GetNames(typeof(event_types)));
        initialized = true;
    }

    /// <summary>
    /// execute logging_data with event_name
    /// </summary>
    /// <param name="event_name"></param>
    /// <param name="data"></param>

    public void execute(string event_name, object data = null)
    {
        // Before init every event is dropped. For start_viewer the batch is reset first, so that
        // event, if it carries LogData, becomes the first entry of the new batch.
        if (!initialized) return;

        // to avoid trouble in Awake sequence.
        if (event_name == "start_viewer")
        {
            start();
        }

        // Only names from event_types with LogData are stored; any other event is ignored here.
        if (event_type_list.Contains(event_name) && data is LogData)
        {
            store(data as LogData);
        }
    }

    /// <summary>
    /// Only the stored id changes; the current LogStorage keeps its old value until the next start.
    /// </summary>
    public void update_enduser_id(string enduser_id)
    {
        if (ConfigManager.get_instance().app_config == null) return;

        this.enduser_id = enduser_id;
    }

    /// <summary>
    /// delete data from storage
    /// </summary>
    public void start()
    {
        // Resets timing, begins a storage with a fresh partial_viewing_id and forgets used
        // instructions, so a new viewing can act on instructions again.
        start_time = TimeUtils.now_in_milliseconds();
        last_updated_time = start_time;
        started_at = (int)DateTime.UtcNow.Ticks;
        storage     = new LogStorage();
        storage.set_enduser_id(enduser_id);
        used_instruction_ids.Clear();
    }

    /// <summary>
    /// update only when there is enough elapsed time.
    /// </summary>
    public void update()
    {
        if (start_time > -1)
        {
            // Uses strictly greater than, so with 1000 ms a submit comes no sooner than 1001 ms
            // after the previous one.
            if (TimeUtils.elapsed_in_milliseconds(last_updated_time) > interval_time)
            {
                last_updated_time = TimeUtils.now_in_milliseconds();
                submit();
            }
        }
    }

    /// <summary>
    /// store log_data with the log format to the storage befor transfer it to server.
    /// </summary>
    /// <param name="log_data"></param>
    public void store(LogData log_data)
    {
        log_data.debug_info();

        Log log       = new Log();
        log.log_type  = "event";
        log.elapsed_time = TimeUtils.elapsed_in_milliseconds(start_time);
        log.data      = log_data;
       
        // storage is null until start runs, and events stored before that are dropped.
        if (storage != null)
        {
            storage.add(log);
        }
    }

    /// <summary>
    /// submit logs when there are some logs in the storage.
    /// </summary>
    public void submit()
    {
        // Counted before the early returns, so calls skipped for a missing config or missing tasks
        // still advance the five-call cycle.
        submit_count++;
        if (ConfigManager.get_instance().app_config == null)
        {
            return;
        }
        // tasks[0].package_hash is read below, so at least one task must exist.
        if (DataManager.get_instance().tasks == null || DataManager.get_instance().tasks.Count == 0)
        {
            return;
        }

        // only 5s interval to get instructions.
        if (storage != null && submit_count % 5 == 0)
        {

            // With update calling every second or so, this poll runs about every five seconds.
            var remote_option           = new RemoteOption();
            remote_option.package_hash  = DataManager.get_instance().tasks[0].package_hash;
            remote_option.viewing_id    = remote_option.package_hash + "_" + storage.partial_viewing_id;

            string remote_json = simple_json.JsonFill.instance_to_json_string(remote_option);

            HttpTask.post_json_async(ConfigManager.get_instance().app_config.remote_api_url, remote_json)
            .ContinueWith(t =>
            {
                if (t.Exception != null)
                {
                    Debug.Log(t.Exception.ToString());
                }
                else
                {
                    Debug.Log(t.Result);
                    var instructions = simple_json.JsonFill.create<List<EnduserInstruction>>(t.Result);
                    // An empty list means no action. Only one new instruction is handled per poll,
                    // and any others wait for later polls.
                    if (instructions.Count > 0)
                    {
                        // find first instruction which is not used.
                        var instruction = instructions.FirstOrDefault(i => !used_instruction_ids.Contains(i._id));
                        // If every returned instruction was already used, the poll ends without
                        // action.
                        if (instruction == null) return;
                        Debug.Log("instruction._id :" + instruction._id);
                        // remember to use.
                        used_instruction_ids.Add(instruction._id);
                        // Only change_scene has an effect, but instructions with other codes are
                        // still marked as used.
                        if (instruction.code == "change_scene")
                        {                            
                            ElsatorMedia.navigate_remotely(instruction.media);
                        }
                    }
                }
            }
            );
        }

        if (storage != null && storage.submit_required())
        {
            // user_id comes from the current task when there is one; package_hash always comes
            // from the first DataManager task.
            var task = ElsatorTask.get_task();
            if (task != null)
            {
                storage.user_id = task.user;
            }
            storage.package_hash = DataManager.get_instance().tasks[0].package_hash;
            storage.viewing_id   = storage.package_hash + "_" + storage.partial_viewing_id;

            string json = simple_json.JsonFill.instance_to_json_string(storage);
            // The batch is cleared before the post, and a failed post only logs the exception, so
            // those events are not sent again.
            storage.clear();

            HttpTask.post_json_async(ConfigManager.get_instance().app_config.logging_api_url, json)
            .ContinueWith( t =>
            {
                if (t.Exception != null)
                {
                    Debug.Log(t.Exception.ToString());
                }
            }
            );
        }
    }

    /// <summary>
    /// Posted at once rather than batched. It is skipped until start creates storage, and it also
    /// needs a loaded app config and at least one task. enduser_id comes from the storage, which
    /// copied it at start.
    /// </summary>
    public void question_answer(string question_hash, 
                                string question_text,
                                string choice_key,
                                string choice_text,
                                string timing)
    {
        if (storage == null) return;

        var option              = new QuestionAnswerOption();
        option.question_hash    = question_hash;
        option.timing           = timing;
        option.question_text    = question_text;
        option.choice_key       = choice_key;
        option.choice_text      = choice_text;
        option.package_hash     = DataManager.get_instance().tasks[0].package_hash;
        option.viewing_id       = option.package_hash + "_" + storage.partial_viewing_id;
        option.enduser_id       = storage.enduser_id;

        string json = simple_json.JsonFill.instance_to_json_string(option);

        HttpTask.post_json_async(ConfigManager.get_instance().app_config.answer_api_url, json)
        .ContinueWith(t =>
        {
            if (t.Exception != null)
            {
                Debug.Log(t.Exception.ToString());
            }
            else
            {
                Debug.Log(t.Result);
            }
        }
        );
    }

    /// <summary>
    /// generate a singleton object of LoggingManager
    /// </summary>
    /// <returns></returns>
    public static LoggingManager get_instance()
    {
        // Created on the first call; the constructor leaves the fields unset, so callers must
        // still call init.
        if (instance == null)
        {
            instance = new LoggingManager();
        }
        return instance;
    }
}
