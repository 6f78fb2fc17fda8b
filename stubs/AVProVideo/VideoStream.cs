// Stands in for the native video decoder behind AVPro Video and Easy Movie Texture (shared by both stand-ins):
// opens a local file or an http(s) URL in the background, reads duration and size from the MP4 header
// ('mvhd', 'tkhd'; 10 s and 1920x1080 when absent) and keeps the playback clock.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
	internal class VideoStream : IMediaControl, IMediaInfo
	{
		static readonly HttpClient http = new HttpClient();

		public string path;
		public float duration_ms = 10000;
		public int width = 1920, height = 1080;
		public float time_ms;
		public bool playing;
		bool size_found;
		Task<bool> opening;

		/// <summary>Starts reading path (http(s) URL, file:// URL or file path) on a background task.</summary>
		public static VideoStream open(string path)
		{
			VideoStream stream = new VideoStream { path = path };
			bool remote = path.StartsWith("http://") || path.StartsWith("https://");
			// A device without network cannot stream.
			bool reachable = !remote || Application.internetReachability != NetworkReachability.NotReachable;
			stream.opening = reachable ? Task.Run(() => stream.read()) : Task.FromResult(false);
			return stream;
		}

		/// <summary>Null while opening, then whether the video could be reached.</summary>
		public bool? opened { get { return opening.IsCompleted ? opening.Result : (bool?)null; } }

		/// <summary>Reads the header of the file, or of the URL's bytes; false when it cannot be reached.</summary>
		public bool read()
		{
			try {
				Stream s;
				if (path.StartsWith("http://") || path.StartsWith("https://")) {
					s = new MemoryStream(http.GetByteArrayAsync(path).Result);
				} else {
					string local = path.StartsWith("file://") ? new Uri(path).LocalPath : path;
					if (!File.Exists(local)) {
						return false;
					}
					s = File.OpenRead(local);
				}
				using (s) {
					read_boxes(s, s.Length);
				}
				return true;
			} catch (Exception) {
				return false;
			}
		}

		void read_boxes(Stream s, long end)
		{
			byte[] head = new byte[8];
			while (s.Position + 8 <= end) {
				long start = s.Position;
				s.ReadExactly(head, 0, 8);
				long size = be32(head, 0);
				string type = System.Text.Encoding.ASCII.GetString(head, 4, 4);
				if (size == 1) {
					s.ReadExactly(head, 0, 8);
					size = (long)be32(head, 0) << 32 | be32(head, 4);
				} else if (size == 0) {
					size = end - start;
				}
				if (size < 8 || start + size > end) {
					return;
				}
				if (type == "moov" || type == "trak") {
					read_boxes(s, start + size);
				} else if (type == "mvhd" || type == "tkhd") {
					byte[] b = new byte[Math.Min(size - (s.Position - start), 96)];
					s.ReadExactly(b, 0, b.Length);
					bool v1 = b[0] == 1;
					if (type == "mvhd" && b.Length >= 32) {
						long scale = be32(b, v1 ? 20 : 12);
						long duration = v1 ? be32(b, 24) << 32 | be32(b, 28) : be32(b, 16);
						if (scale > 0 && duration > 0) {
							duration_ms = duration * 1000f / scale;
						}
					} else if (type == "tkhd" && b.Length >= (v1 ? 96 : 84)) {
						// Width and height are 16.16 fixed point after the matrix; audio tracks have 0.
						int at = v1 ? 88 : 76;
						int w = (int)(be32(b, at) >> 16), h = (int)(be32(b, at + 4) >> 16);
						if (w > 0 && h > 0 && !size_found) {
							width = w;
							height = h;
							size_found = true;
						}
					}
				}
				s.Position = start + size;
			}
		}

		static long be32(byte[] b, int i)
		{
			return (long)b[i] << 24 | (long)b[i + 1] << 16 | (long)b[i + 2] << 8 | b[i + 3];
		}

		/// <summary>Advances the clock by dt seconds while playing; true when it reached the end (playing stops).</summary>
		public bool advance(float dt)
		{
			if (!playing) {
				return false;
			}
			time_ms += dt * 1000f;
			if (time_ms < duration_ms) {
				return false;
			}
			time_ms = duration_ms;
			playing = false;
			return true;
		}

		public Texture2D create_texture()
		{
			Texture2D texture = new Texture2D(width, height);
			texture.name = Path.GetFileName(path);
			return texture;
		}

		public bool IsPlaying() { return playing; }
		public bool IsPaused() { return !playing; }
		public float GetCurrentTimeMs() { return time_ms; }
		public void SeekFast(float timeMs) { time_ms = Math.Clamp(timeMs, 0, duration_ms); }
		public float GetDurationMs() { return duration_ms; }
		public int GetVideoWidth() { return width; }
		public int GetVideoHeight() { return height; }
	}
}
