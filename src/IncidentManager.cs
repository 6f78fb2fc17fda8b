/// <summary>
/// Builds incident reports about media files and sends them to the platform API. report_video fills
/// a new Incident with the file's details and the error text, keeps it as latest_incident, and can
/// raise on_incident_occurred through EventManager. It then posts the incident to
/// api/platform/incident_report and ignores the reply. Each Incident's constructor snapshots the
/// current task, platform, package hash and device information from UnityEngine.SystemInfo at
/// creation time.
/// </summary>
public class IncidentManager {

    protected static IncidentManager instance = null;

    public IncidentManager.Incident latest_incident;

    private IncidentManager() {
    }

    /// <summary>
    /// file must be non-null, since fill_file reads its fields directly.
    /// </summary>
    public void report_video(ElsatorFile file, string incident_type, string error_message = "", bool notify_user = true) {
        IncidentManager.Incident i = new IncidentManager.Incident();
        i.incident_type = incident_type;
        i.fill_file(file);
        i.fill_error_message(error_message);

        // Overwritten by each report, so only the newest incident stays readable here.
        latest_incident = i;

        // With notify_user false the report is still stored and posted; only the event is skipped.
        // The event goes through EventManager.execute, which also logs it to analytics and
        // LoggingManager.
        if (notify_user) {
            EventManager.get_instance().execute("on_incident_occurred", latest_incident);
        }

        // The reply handler does nothing with the response.
        ApiManager.get_instance().post_object("api/platform/incident_report", i, (data)=>{
        });
    }

    public static IncidentManager get_instance() {
        if (instance == null) {
            instance = new IncidentManager();
        }
        return instance;
    }

    /// <summary>
    /// Flat record of everything a report carries; fields keep their defaults unless the
    /// constructor or a fill method sets them.
    /// </summary>
    public class Incident {
        public string incident_type = string.Empty;

        public string error_message;

        public string user;

        public string project;

        public string task;

        public string platform;

        public string package_hash;

        public bool is_dynamic;

        public string device_model;

        public string device_name;

        public string device_type;

        public string graphics_device_name;

        public string graphics_device_type;

        public string graphics_device_vendor;

        public string graphics_device_version;

        /// <summary>
        /// SystemInfo reports graphics and system memory in megabytes and processor frequency in
        /// megahertz.
        /// </summary>
        public int graphics_memory_size;

        public int graphics_shader_level;

        public int max_texture_size;

        public string npot_support;

        public string operating_system;

        public string operating_system_family;

        public int processor_count;

        public int processor_frequency;

        public int supported_render_target_count;

        public int system_memory_size;

        public string file;

        public string contents_path;

        /// <summary>
        /// online is copied from the file's streaming flag.
        /// </summary>
        public bool online;
        public bool download;

        public string element;
        public int width;
        public int height;
        public int bitrate;
        public int duration;
        public int size;
        public string format;
        public string video_format;
        public string video_profile;

        public Incident() {
            // Without a current task, user, project and task stay null.
            ElsatorTask task = ElsatorTask.get_task();
            if (task != null) {
                this.user = task.user;
                this.project = task.project;
                this.task = task._id;
            }
            this.platform = Core.get_instance().platform;

            // package_hash stays null until ConfigManager's reply has parsed.
            if (ConfigManager.get_instance().app_config != null) {
                this.package_hash = ConfigManager.get_instance().app_config.package_hash;
            }

            this.is_dynamic = Core.get_instance().is_dynamic();

            this.device_model = UnityEngine.SystemInfo.deviceModel;
            this.device_name = UnityEngine.SystemInfo.deviceName;
            // Enum values are stored as their names via ToString.
            this.device_type = UnityEngine.SystemInfo.deviceType.ToString();

            this.graphics_device_name = UnityEngine.SystemInfo.graphicsDeviceName;
            this.graphics_device_type = UnityEngine.SystemInfo.graphicsDeviceType.ToString();
            this.graphics_device_vendor = UnityEngine.SystemInfo.graphicsDeviceVendor;
            this.graphics_device_version = UnityEngine.SystemInfo.graphicsDeviceVersion;
            this.graphics_memory_size = UnityEngine.SystemInfo.graphicsMemorySize;
            this.graphics_shader_level = UnityEngine.SystemInfo.graphicsShaderLevel;

            this.max_texture_size = UnityEngine.SystemInfo.maxTextureSize;
            this.npot_support = UnityEngine.SystemInfo.npotSupport.ToString();

            this.operating_system = UnityEngine.SystemInfo.operatingSystem;
            this.operating_system_family = UnityEngine.SystemInfo.operatingSystemFamily.ToString();

            this.processor_count = UnityEngine.SystemInfo.processorCount;
            this.processor_frequency = UnityEngine.SystemInfo.processorFrequency;
            this.supported_render_target_count = UnityEngine.SystemInfo.supportedRenderTargetCount;
            this.system_memory_size = UnityEngine.SystemInfo.systemMemorySize;
        }

        public void fill_error_message(string error_message) {
            this.error_message = error_message;
        }

        public void fill_file(ElsatorFile file) {
            this.file = file._id;
            this.contents_path = file.contents_path;

            this.online = file.streaming;
            this.download = file.download;

            this.element = file.element;
            this.width = file.width;
            this.height = file.height;
            this.bitrate = file.bitrate;
            this.duration = file.duration;
            this.size = file.size;
            this.format = file.format;
            this.video_format = file.video_format;
            this.video_profile = file.video_profile;
        }

    }
}
