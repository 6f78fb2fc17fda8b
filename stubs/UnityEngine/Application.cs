// Part of the Unity engine stand-in: Application, Time, Screen, SystemInfo, Debug, Input, scenes, VR settings.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum DeviceType { Unknown, Handheld, Console, Desktop }
	public enum NPOTSupport { None, Restricted, Full }
	public enum OperatingSystemFamily { Other, MacOSX, Windows, Linux }
	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hungarian = 18, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian,
		Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish,
		Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public static class Application
	{
		public static int targetFrameRate = -1;
		public static string loadedLevelName => SceneManagement.SceneManager.active;

		/// <summary>A folder under the run folder; a file already there is kept (a zip at "streaming" stands for the APK).</summary>
		static string folder(string name) { string p = Path.GetFullPath(Path.Combine(EngineHost.run_folder, name)); if (!File.Exists(p)) Directory.CreateDirectory(p); return p; }
		public static string persistentDataPath => folder("persistent");
		public static string temporaryCachePath => folder("cache");
		public static string streamingAssetsPath => folder("streaming");

		public static NetworkReachability internetReachability => EngineHost.offline ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
		public static SystemLanguage systemLanguage =>
			Enum.TryParse(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "iv" ? "English" : new CultureInfo(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName).EnglishName, out SystemLanguage l) ? l : SystemLanguage.Unknown;

		public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
		/// <summary>Nothing is rendered, so the capture is a blank screen-sized PNG under persistentDataPath. As on Android,
		/// the call returns at once and the file is written later (in the next frame).</summary>
		public static void CaptureScreenshot(string filename)
		{
			var t = new Texture2D(Screen.width, Screen.height);
			string path = Path.Combine(persistentDataPath, filename);
			System.Threading.SynchronizationContext.Current.Post(_ => File.WriteAllBytes(path, t.EncodeToPNG()), null);
		}
		public static void Quit() => Engine.quit();
	}

	public static class Time
	{
		static readonly Stopwatch clock = Stopwatch.StartNew();
		static float last = -1;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static int frameCount { get; private set; }
		public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;

		/// <summary>Frame time follows the wall clock; a frame's delta is capped at 1/3 s as Unity's maximumDeltaTime.</summary>
		internal static void begin_frame()
		{
			float now = realtimeSinceStartup;
			deltaTime = last < 0 ? 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30) : Math.Min(now - last, 1f / 3);
			last = now;
			time += deltaTime;
			frameCount++;
		}
		internal static void reset() { clock.Restart(); last = -1; time = 0; deltaTime = 0; frameCount = 0; }
	}

	public static class Screen
	{
		public static int width { get; } = 1920;
		public static int height { get; } = 1080;
	}

	/// <summary>This machine's values; there is no GPU, so the graphics device is Unity's null device.</summary>
	public static class SystemInfo
	{
		static string read(string path) { try { return File.ReadAllText(path).Trim(); } catch (Exception) { return null; } }
		static string cpuinfo(string key)
		{
			foreach (var line in (read("/proc/cpuinfo") ?? "").Split('\n'))
				if (line.StartsWith(key)) return line.Substring(line.IndexOf(':') + 1).Trim();
			return null;
		}
		static string _uid;
		/// <summary>SHA-1 of the machine id (stable per machine), 40 hex digits as on desktop players.</summary>
		public static string deviceUniqueIdentifier => _uid ??= Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(
			System.Text.Encoding.UTF8.GetBytes(read("/etc/machine-id") ?? read("/var/lib/dbus/machine-id") ?? Environment.MachineName))).ToLowerInvariant();
		public static string deviceModel
		{
			get { string p = read("/sys/devices/virtual/dmi/id/product_name"), v = read("/sys/devices/virtual/dmi/id/sys_vendor"); return p != null ? p + " (" + v + ")" : RuntimeInformation.OSArchitecture.ToString(); }
		}
		public static string deviceName => Environment.MachineName;
		public static DeviceType deviceType => DeviceType.Desktop;
		public static string operatingSystem => RuntimeInformation.OSDescription + (Environment.Is64BitOperatingSystem ? " 64bit" : "");
		public static OperatingSystemFamily operatingSystemFamily => OperatingSystem.IsWindows() ? OperatingSystemFamily.Windows : OperatingSystem.IsMacOS() ? OperatingSystemFamily.MacOSX : OperatingSystem.IsLinux() ? OperatingSystemFamily.Linux : OperatingSystemFamily.Other;
		public static int processorCount => Environment.ProcessorCount;
		public static int processorFrequency => (int)double.Parse(cpuinfo("cpu MHz") ?? "0", CultureInfo.InvariantCulture);
		public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20);
		public static string graphicsDeviceName => "Null Device";
		public static Rendering.GraphicsDeviceType graphicsDeviceType => Rendering.GraphicsDeviceType.Null;
		public static string graphicsDeviceVendor => "Unity Technologies";
		public static string graphicsDeviceVersion => "NULL 1.0 [1.0]";
		public static int graphicsMemorySize => 0;
		public static int graphicsShaderLevel => 0;
		public static int maxTextureSize => 16384;
		public static NPOTSupport npotSupport => NPOTSupport.Full;
		public static int supportedRenderTargetCount => 1;
	}

	public static class Debug
	{
		static string text(object m) => m == null ? "Null" : m.ToString();
		public static void Log(object message) => Console.WriteLine(text(message));
		public static void LogError(object message) => Console.WriteLine("Error: " + text(message));
		/// <summary>Type, message and the script frames of the stack (reflection frames of the player loop left out).</summary>
		public static void LogException(Exception exception)
		{
			var frames = (exception.StackTrace ?? "").Split('\n').Where(l => !l.Contains(" System.Reflection.") && !l.Contains("InvokeStub_"));
			Console.WriteLine(exception.GetType().Name + ": " + exception.Message + "\n" + string.Join("\n", frames).TrimEnd());
		}
	}

	public struct Touch
	{
		public Vector2 position;
	}

	/// <summary>Input of an Android device fed by the host: one finger (also seen as mouse button 0 and "Fire1").</summary>
	public static class Input
	{
		internal static Vector3 pos;
		internal static bool held, pressed, clicking;
		public static Vector3 mousePosition => pos;
		public static int touchCount => held || clicking ? 1 : 0;
		public static Touch GetTouch(int index)
		{
			if (index != 0 || touchCount == 0) throw new ArgumentException("Index out of bounds.");
			return new Touch { position = pos };
		}
		public static bool GetButton(string name) => name == "Fire1" && (held || clicking);
		public static bool GetButtonDown(string name) => name == "Fire1" && pressed;

		internal static void pointer(float x, float y, bool down)
		{
			pos = new Vector3(x, y, 0);
			if (down && !held) pressed = true;
			held = down;
		}
		internal static void click()
		{
			pos = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
			clicking = pressed = true;
		}
		internal static void end_frame() { pressed = clicking = false; }
	}

	namespace Rendering
	{
		public enum GraphicsDeviceType { OpenGL2 = 0, Direct3D9 = 1, Direct3D11 = 2, Null = 4, OpenGLES2 = 8, OpenGLES3 = 11, OpenGLCore = 17, Vulkan = 21 }
	}

	namespace SceneManagement
	{
		public static class SceneManager
		{
			internal static string active = "";
			/// <summary>Loads at the end of the current frame (see EngineHost.step).</summary>
			public static void LoadScene(string sceneName) => Engine.pending_scene = sceneName;
		}
	}

	namespace VR
	{
		public static class VRSettings
		{
			public static bool enabled;
		}
	}
}
