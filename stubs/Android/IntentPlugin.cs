// Stands in for the app's Java intent plugin co.elsator.intentplugin.IntentPlugin: the music volume, the
// video gallery picker and video thumbnails saved as PNG files.
using System;
using System.IO;
using System.IO.Compression;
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
		/// <summary>The last path picked in the gallery; the external storage folder until then.</summary>
		static string path;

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
			return path ?? (path = android.os.Environment.getExternalStorageDirectory().getAbsolutePath());
		}

		public static void openGallery()
		{
			UnityPlayer.currentActivity.startActivity(new Intent().setType("video/*").setAction(Intent.ACTION_PICK));
		}

		/// <summary>
		/// On a background thread, saves a small grey PNG with the video's aspect ratio to savePath (when the
		/// video can be read), then sends savePath to objectName.methodName on the main thread.
		/// </summary>
		public static void createAndSaveThumbnail(string videoPath, string savePath, string objectName, string methodName)
		{
			UnityPlayer.ensure_pump();
			new Thread(() => {
				VideoStream video = new VideoStream { path = videoPath };
				if (video.read()) {
					Directory.CreateDirectory(Path.GetDirectoryName(savePath));
					File.WriteAllBytes(savePath, png(96, Math.Max(1, 96 * video.height / video.width)));
				} else {
					Debug.Log("createAndSaveThumbnail: cannot read " + videoPath);
				}
				UnityPlayer.UnitySendMessage(objectName, methodName, savePath);
			}) { IsBackground = true }.Start();
		}

		static byte[] png(int width, int height)
		{
			MemoryStream pixels = new MemoryStream();
			using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Optimal, true)) {
				byte[] row = new byte[1 + width * 3];
				Array.Fill(row, (byte)0x80);
				row[0] = 0;
				for (int y = 0; y < height; y++) {
					z.Write(row, 0, row.Length);
				}
			}
			MemoryStream file = new MemoryStream();
			file.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			chunk(file, "IHDR", new byte[] { (byte)(width >> 24), (byte)(width >> 16), (byte)(width >> 8), (byte)width,
				(byte)(height >> 24), (byte)(height >> 16), (byte)(height >> 8), (byte)height, 8, 2, 0, 0, 0 });
			chunk(file, "IDAT", pixels.ToArray());
			chunk(file, "IEND", new byte[0]);
			return file.ToArray();
		}

		static void chunk(Stream s, string type, byte[] data)
		{
			byte[] body = new byte[4 + data.Length];
			System.Text.Encoding.ASCII.GetBytes(type, 0, 4, body, 0);
			data.CopyTo(body, 4);
			write32(s, (uint)data.Length);
			s.Write(body, 0, body.Length);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in body) {
				crc ^= b;
				for (int k = 0; k < 8; k++) {
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
				}
			}
			write32(s, ~crc);
		}

		static void write32(Stream s, uint v)
		{
			s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }, 0, 4);
		}
	}
}
