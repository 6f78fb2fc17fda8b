// Stands in for the app's Java intent plugin co.elsator.intentplugin.IntentPlugin: the music volume, the
// video gallery picker and video thumbnails saved as PNG files.
using System;
using System.IO;
using System.Threading;
using android.content;
using com.unity3d.player;
using RenderHeads.Media.AVProVideo;
using UnityEngine;

namespace co.elsator.intentplugin
{
	public class IntentPlugin
	{
		static int volume = 7;

		public static void volumeRaise()
		{
			set_volume(volume + 1);
		}

		public static void volumeLower()
		{
			set_volume(volume - 1);
		}

		static void set_volume(int value)
		{
			volume = Math.Clamp(value, 0, 15);
			Debug.Log("volume: " + volume);
		}

		public static string getPath()
		{
			return android.os.Environment.getExternalStorageDirectory().getAbsolutePath();
		}

		public static void openGallery()
		{
			UnityPlayer.currentActivity.startActivity(new Intent().setType("video/*").setAction(Intent.ACTION_PICK));
		}

		/// <summary>
		/// On a background thread, saves a small grey PNG with the video's aspect ratio to savePath (when the
		/// video can be read), then sends savePath to objectName.methodName on the main thread at a next frame.
		/// </summary>
		public static void createAndSaveThumbnail(string videoPath, string savePath, string objectName, string methodName)
		{
			SynchronizationContext main = SynchronizationContext.Current ?? new SynchronizationContext();
			new Thread(() => {
				VideoStream video = new VideoStream { path = videoPath };
				if (video.read()) {
					Texture2D thumbnail = new Texture2D(96, Math.Max(1, 96 * video.height / video.width));
					for (int i = 0; i < thumbnail.width * thumbnail.height; i++) {
						thumbnail.SetPixel(i % thumbnail.width, i / thumbnail.width, new Color(0.5f, 0.5f, 0.5f, 1));
					}
					Directory.CreateDirectory(Path.GetDirectoryName(savePath));
					File.WriteAllBytes(savePath, thumbnail.EncodeToPNG());
				} else {
					Debug.Log("createAndSaveThumbnail: cannot read " + videoPath);
				}
				main.Post(_ => UnityPlayer.UnitySendMessage(objectName, methodName, savePath), null);
			}) { IsBackground = true }.Start();
		}
	}
}
