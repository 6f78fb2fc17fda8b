// Stands in for the Android and Unity-player Java classes the game reaches through AndroidJavaClass /
// AndroidJavaObject (each C# full name equals the Java name): external storage, intents, URIs, the activity
// and UnitySendMessage.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace java.io
{
	public class File
	{
		readonly string path;

		public File(string path)
		{
			this.path = path;
		}

		public string getAbsolutePath()
		{
			// This resolves the path with GetFullPath, which also removes "." and ".." segments;
			// Java's getAbsolutePath keeps them and only prefixes the working folder.
			return System.IO.Path.GetFullPath(path);
		}
	}
}

namespace android.os
{
	public class Environment
	{
		/// <summary>The folder "sdcard" in the engine's run folder, created on demand.</summary>
		public static java.io.File getExternalStorageDirectory()
		{
			string path = System.IO.Path.Combine(EngineHost.run_folder, "sdcard");
			Directory.CreateDirectory(path);
			return new java.io.File(path);
		}
	}
}

namespace android.net
{
	public class Uri
	{
		readonly string text;

		Uri(string text)
		{
			this.text = text;
		}

		public static Uri parse(string text)
		{
			return new Uri(text);
		}

		public override string ToString()
		{
			return text;
		}
	}
}

namespace android.content
{
	public class Intent
	{
		public const string ACTION_SEND = "android.intent.action.SEND";
		public const string ACTION_VIEW = "android.intent.action.VIEW";
		public const string ACTION_PICK = "android.intent.action.PICK";
		public const string ACTION_CHOOSER = "android.intent.action.CHOOSER";

		internal string action, type, component;
		internal android.net.Uri data;
		internal readonly List<KeyValuePair<string, object>> extras = new List<KeyValuePair<string, object>>();
		internal string chooser_title;
		internal Intent chooser_target;

		public static Intent createChooser(Intent target, string title)
		{
			return new Intent { action = ACTION_CHOOSER, chooser_title = title, chooser_target = target };
		}

		public Intent setType(string type)
		{
			this.type = type;
			return this;
		}

		public Intent setAction(string action)
		{
			this.action = action;
			return this;
		}

		public Intent setData(android.net.Uri data)
		{
			this.data = data;
			return this;
		}

		public Intent putExtra(string key, object value)
		{
			extras.RemoveAll(e => e.Key == key);
			extras.Add(new KeyValuePair<string, object>(key, value));
			return this;
		}

		public Intent setClassName(string package_name, string class_name)
		{
			component = package_name + "/" + class_name;
			return this;
		}

		public override string ToString()
		{
			// This prints the stub's own one-line form; Android's Intent.toString uses the "Intent
			// { act=... }" layout instead, so text matched against it differs.
			if (chooser_target != null) {
				return "chooser \"" + chooser_title + "\": " + chooser_target;
			}
			return "action=" + action + " type=" + type + " data=" + data + " component=" + component +
				" extras={" + string.Join(", ", extras.Select(e => e.Key + "=" + e.Value)) + "}";
		}
	}
}

namespace android.app
{
	public class Activity
	{
		/// <summary>No other app here to start: prints the intent as one line.</summary>
		public void startActivity(android.content.Intent intent)
		{
			Debug.Log("startActivity: " + intent);
		}
	}
}

namespace com.unity3d.player
{
	public class UnityPlayer
	{
		public static android.app.Activity currentActivity = new android.app.Activity();

		/// <summary>GameObject.Find(objectName).SendMessage(methodName, message); call on the main thread.</summary>
		public static void UnitySendMessage(string objectName, string methodName, string message)
		{
			GameObject target = GameObject.Find(objectName);
			if (target != null) {
				target.SendMessage(methodName, message);
			} else {
				Debug.Log("UnitySendMessage: no object " + objectName);
			}
		}
	}
}
