// Part of the Unity engine stand-in: WWW, a download over HttpClient (http, https, file) running in the background.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient();
		readonly Task task;
		byte[] data;
		string err;

		public string url { get; }
		public WWW(string url)
		{
			this.url = url;
			task = Task.Run(fetch);
		}

		async Task fetch()
		{
			try
			{
				var uri = new Uri(url);
				if (uri.IsFile) { data = await File.ReadAllBytesAsync(uri.LocalPath); return; }
				if (EngineHost.offline) throw new Exception("Cannot resolve destination host");
				using var r = await client.GetAsync(uri);
				data = await r.Content.ReadAsByteArrayAsync();
				if ((int)r.StatusCode >= 400) err = (int)r.StatusCode + " " + r.ReasonPhrase;
			}
			catch (Exception e) { err = e is FileNotFoundException || e is DirectoryNotFoundException ? "Couldn't open file " + url : e.Message; }
		}

		public bool isDone => task.IsCompleted;
		/// <summary>Null on success, else the failure (an HTTP status of 400 or more is one).</summary>
		public string error => isDone ? err : null;
		public byte[] bytes => isDone && data != null ? data : new byte[0];
		public string text => System.Text.Encoding.UTF8.GetString(bytes);
		/// <summary>A new texture sized from the downloaded image (8x8 when it is not a PNG or JPEG), as each call in Unity.</summary>
		public Texture2D texture
		{
			get
			{
				var t = new Texture2D(8, 8) { name = Path.GetFileNameWithoutExtension(new Uri(url).LocalPath) };
				t.LoadImage(bytes);
				return t;
			}
		}
		public AudioClip GetAudioClip() => GetAudioClip(true, false);
		public AudioClip GetAudioClip(bool threeD, bool stream)
		{
			var clip = AudioClip.from_bytes(Path.GetFileNameWithoutExtension(new Uri(url).LocalPath), bytes);
			if (!isDone) clip.state = AudioDataLoadState.Loading;
			else if (err != null) clip.state = AudioDataLoadState.Failed;
			return clip;
		}
		public void Dispose() { }
	}
}
