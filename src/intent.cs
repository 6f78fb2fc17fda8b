/*
 * Shares text, links and screenshots on Android by building android.content.Intent objects through
 * Unity's Java bridge. The current activity is looked up once, during static initialization, and
 * each send starts an activity from it. SendExplicit, SendImplicit and SendImage wrap their intent
 * in a chooser titled "Select application", while the URL, gallery and rate helpers start theirs
 * directly. Action names are field names of the Intent class and are resolved with GetStatic.
 */
using UnityEngine;

public class Intent {
	static AndroidJavaObject unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
	static AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

	public static void ShareTextTwitter(string text, string url = "", string hashtags = ""){
		// Parameters are URL encoded, so spaces, '&' or '#' in them stay in their own value.
		var tweetURL = "http://www.twitter.com/intent/tweet?url=" + System.Uri.EscapeDataString(url) + "&hashtags=" + System.Uri.EscapeDataString(hashtags) + "&text=" + System.Uri.EscapeDataString(text);
		// The composed link opens with ACTION_VIEW, so whichever app or browser handles it
		// receives the text.
		SendImplicitUrl(tweetURL);
	}

	public static void ShareTextFacebook(string text) {
		// Targets one package and composer class; the explicit intent still passes through
		// SendExplicit's chooser.
		SendExplicit (
			text,
			"ACTION_SEND",
			"com.facebook.katana",
			"com.facebook.composer.activity.ComposerActivity"
		);
	}

	public static void ShareText(string text){
		SendImplicit("text/plain", "ACTION_SEND", text);
	}

	/// <summary>
	/// action must name a static field of android.content.Intent, such as "ACTION_SEND".
	/// package_name is used only when class_name is non-empty; otherwise only the type and action
	/// choose the targets.
	/// </summary>
	public static void SendExplicit(string text, string action, string package_name, string class_name = "", string type = "text/plain"){
		var intentObject =new AndroidJavaObject("android.content.Intent");

		intentObject.Call<AndroidJavaObject>("setType", type);
		intentObject.Call<AndroidJavaObject>("putExtra", "android.intent.extra.TEXT", text);
		intentObject.Call<AndroidJavaObject>("setAction", intentObject.GetStatic<string>(action));

		if (class_name != string.Empty) {
			intentObject.Call<AndroidJavaObject> (
				"setClassName",
				package_name,
				class_name
			);
		}

		// Wraps the intent in a system chooser before starting it from the current activity.
		currentActivity.Call("startActivity", intentObject.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Select application"));

		// Releases this wrapper's reference to the Java intent once startActivity has been called.
		intentObject.Dispose();
	}

	public static void SendImplicit(string type, string action, string text){
		var intentObject =new AndroidJavaObject("android.content.Intent");
		intentObject.Call<AndroidJavaObject>("setType", type);
		intentObject.Call<AndroidJavaObject>("setAction", intentObject.GetStatic<string>(action));
		// Same steps as SendExplicit without a target class; setting the action before or after
		// the extra yields the same intent.
		intentObject.Call<AndroidJavaObject>("putExtra", "android.intent.extra.TEXT", text);

		currentActivity.Call("startActivity", intentObject.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Select application"));

		intentObject.Dispose();
	}

	public static void SendImplicitUrl(string url){
		var intentObject =new AndroidJavaObject("android.content.Intent");
		var uriClass = new AndroidJavaClass ("android.net.Uri");
		intentObject.Call<AndroidJavaObject>("setData", uriClass.CallStatic<AndroidJavaObject>("parse", url));
		intentObject.Call<AndroidJavaObject>("setAction", intentObject.GetStatic<string>("ACTION_VIEW"));
		currentActivity.Call("startActivity", intentObject);

		intentObject.Dispose ();
	}

	public static void SendImage(string type, string action, string text, string path){
		var intentObject =new AndroidJavaObject("android.content.Intent");
		intentObject.Call<AndroidJavaObject>("setType", type);
		intentObject.Call<AndroidJavaObject>("setAction", intentObject.GetStatic<string>(action));

		var uriClass = new AndroidJavaClass ("android.net.Uri");
		var imageURI = uriClass.CallStatic<AndroidJavaObject> ("parse", "file://" + path);

		intentObject.Call<AndroidJavaObject> ("putExtra", "android.intent.extra.TEXT", text);
		intentObject.Call<AndroidJavaObject> ("putExtra", "android.intent.extra.STREAM", imageURI);
		currentActivity.Call("startActivity", intentObject.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Select application"));

		intentObject.Dispose ();
	}

	/// <summary>
	/// Being async void, the method returns to its caller at the first Yield, and callers can
	/// neither await it nor catch its exceptions.
	/// </summary>
	public static async void ShareCapture(string text)
	{
		// The second-resolution timestamp keeps repeated captures from overwriting each other.
		string file_name = "capture-" + System.DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + ".png";
		string path = Application.persistentDataPath + "/" + file_name;

		// The capture is written asynchronously under persistentDataPath, so the share intent
		// waits, a frame at a time, until the file exists.
		Application.CaptureScreenshot (file_name);
		Debug.Log (path);
		while (!System.IO.File.Exists (path)) {
			await System.Threading.Tasks.Task.Yield ();
		}
		SendImage ("image/png", "ACTION_SEND", text, path);
	}

	public static void OpenGallery(){
		var intentObject =new AndroidJavaObject("android.content.Intent");
		intentObject.Call<AndroidJavaObject>("setType", "video/*");
		intentObject.Call<AndroidJavaObject>("setAction", intentObject.GetStatic<string>("ACTION_PICK"));

		var uriClass = new AndroidJavaClass ("android.net.Uri");

		currentActivity.Call("startActivity", intentObject);

		intentObject.Dispose ();
	}

	/// <summary>
	/// Opens the rate.
	/// package_name is like "com.example.yourapp"
	/// </summary>
	/// <param name="package_name">Package name.</param>
	public static void OpenRate(string package_name){
		var intentObject = new AndroidJavaObject("android.content.Intent");
		intentObject.Call<AndroidJavaObject>("setAction", intentObject.GetStatic<string>("ACTION_VIEW"));

		var uriClass = new AndroidJavaClass ("android.net.Uri");
		var uriObject = uriClass.CallStatic<AndroidJavaObject> ("parse", "market://details?id=" + package_name);
		intentObject.Call<AndroidJavaObject> ("setData", uriObject);

		currentActivity.Call ("startActivity", intentObject);

		intentObject.Dispose();
	}
}
