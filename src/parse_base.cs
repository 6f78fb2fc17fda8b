/*
 * Base behaviour for scenes that wait on Parse work while showing progress. Unity callbacks are
 * forwarded to virtual hooks, so subclasses override on_start, on_update and the rest. An override
 * of on_start or on_update should call the base to keep the init check and the status handling. A
 * subclass drives the ParseStatus field: while it is Doing, progress creeps up each frame, and
 * Success or Failure triggers a one-time navigation through Router before settling on Finished.
 */
using UnityEngine;

using Parse;
using UnityEngine.UI;

public class parse_base : MonoBehaviour {

	public enum ParseStatus
	{
		Doing, 
		Success,
		Failure,
		Finished
	}


	public static string parse_init_level_name = "parse_init";
	public ParseStatus status;
	public float progress = 0;
	private Text progress_text;
	protected string on_success_level = string.Empty;
	protected string on_failure_level = string.Empty;
	protected float progress_increment_ratio = 0.0005f;
	public string progress_message = string.Empty;

	void Awake () {
		on_awake();
	}

	void Start () {
		on_start ();
	}

	void Update () {
		on_update ();
	}

	void OnGUI()
	{
		on_gui ();
	}

	void OnApplicationQuit()
	{
		on_application_quit ();
	}

	void OnDestroy()
	{
		on_destroy ();
	}

	public virtual void on_awake()
	{

	}

	public virtual void on_start()
	{
		// If ParseUtils reports it is not initialized, navigation to the level named by
		// parse_init_level_name is requested; the other setup calls still run afterwards.
		parse_init ();
		progress_text_init ();
		on_target_frame_rate ();
	}

	public virtual void on_finish()
	{
		
	}

	public virtual void on_gui()
	{

	}

	public virtual void on_application_quit()
	{

	}

	public virtual void on_destroy()
	{

	}

	public virtual void on_target_frame_rate()
	{
		Application.targetFrameRate = 30;
	}

	public void parse_init()
	{
		if (!ParseUtils.get_instance ().is_initailzed ()) {

			Router.get_instance().nagivate(parse_init_level_name);

		}
	}

	public virtual void on_update()
	{
		// calling the progress_bar update method
		if (ProgressBarFill.active_progress_bar != null) {
			// The progress text is refreshed only while a progress bar is active.
			ProgressBarFill.active_progress_bar.on_update(progress);
			progress_text_update();
		}

		if (status == ParseStatus.Doing) {
			// At 0.0005 per frame and the 30 fps target from on_target_frame_rate, progress
			// reaches 1 after 2000 frames, about 67 seconds; it is not capped while Doing.
			progress_increment();
		}

		// need to do a single call 
		if (status == ParseStatus.Success) {
			progress = 1;
			if(on_success_level != string.Empty){
				Debug.Log("navigate success");
				Router.get_instance().nagivate(on_success_level);
			}
			// Moving to Finished in the same frame keeps the navigation from repeating; an empty
			// level name means staying in this scene.
			status = ParseStatus.Finished;
		} else if (status == ParseStatus.Failure) {
			if(on_failure_level != string.Empty){
				Router.get_instance().nagivate(on_failure_level);
			}
			status = ParseStatus.Finished;
		}

		if (status == ParseStatus.Finished) {
			// Finished is never left here, so on_finish runs on every later frame.
			on_finish();
		}
	}

	private void progress_text_init()
	{
		if (GameObject.Find ("progress_text") != null) {
			// Looked up by GameObject name once at start; if no such object exists, text updates
			// are skipped.
			progress_text = GameObject.Find ("progress_text").GetComponent<Text>();
		}
	}

	private void progress_text_update()
	{
		if (progress_text != null) {
			progress_text.text = progress_message;
		}
	}

	public void progress_increment()
	{
			progress += progress_increment_ratio;
	}

	protected void add_loading()
	{
		// overlay panel
		GameObject overlay_panel =  Instantiate(Resources.Load("Prefabs/overlay_panel")) as GameObject;
		// Each prefab is parented to this object and then has its local transform reset, so it
		// sits at the parent's origin; the progress bar is then placed 100 units lower.
		overlay_panel.transform.SetParent(gameObject.transform);
		overlay_panel.transform.localPosition = Vector3.zero;
		overlay_panel.transform.localRotation = Quaternion.identity;
		overlay_panel.transform.localScale = Vector3.one;

		// loading dots
		GameObject loading =  Instantiate(Resources.Load("Prefabs/loading")) as GameObject;
		loading.transform.SetParent(gameObject.transform);
		loading.transform.localPosition = Vector3.zero;
		loading.transform.localRotation = Quaternion.identity;
		loading.transform.localScale = Vector3.one;

		// add the progress bar
		GameObject progressbar =  Instantiate(Resources.Load("Prefabs/progressbar")) as GameObject;
		progressbar.transform.SetParent(gameObject.transform);
		progressbar.transform.localPosition = new Vector3(0, -100f, 0);
		progressbar.transform.localRotation = Quaternion.identity;
		progressbar.transform.localScale = Vector3.one;
	}
}
