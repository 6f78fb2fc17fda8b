using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// HTTP requests as tasks of string on one shared client. A non-success status, a lost network
/// (at once while the device is not reachable) or an error faults the task; cancel(url) cancels it.
/// The transfer runs off the main thread, whatever context the caller has.
/// </summary>
public static class HttpTask
{
	/// <summary>
	/// 0..1 of the running download, by its Content-Length.
	/// </summary>
	public static float active_pogress = 0;

	static readonly HttpClient client = new HttpClient();
	static readonly Dictionary<string, CancellationTokenSource> running = new Dictionary<string, CancellationTokenSource>();

	public static Task<string> get_async(string url)
	{
		return send(url, HttpMethod.Get, null, (response, token) => response.Content.ReadAsStringAsync(token));
	}

	public static Task<string> post_async(string url, Dictionary<string, string> fields)
	{
		return send(url, HttpMethod.Post, new FormUrlEncodedContent(fields), (response, token) => response.Content.ReadAsStringAsync(token));
	}

	public static Task<string> post_json_async(string url, string json)
	{
		return send(url, HttpMethod.Post, new StringContent(json, Encoding.UTF8, "application/json"), (response, token) => response.Content.ReadAsStringAsync(token));
	}

	/// <summary>
	/// Streams the body to local_path (its folder created) through a temporary file, so local_path
	/// exists only once complete. Gives local_path.
	/// </summary>
	public static Task<string> download_async(string url, string local_path)
	{
		active_pogress = 0;
		return send(url, HttpMethod.Get, null, async (response, token) =>
		{
			Directory.CreateDirectory(Path.GetDirectoryName(local_path));
			string part_path = local_path + "." + Guid.NewGuid().ToString("N") + ".part";
			long length = response.Content.Headers.ContentLength ?? -1;
			long received = 0;
			byte[] buffer = new byte[81920];
			try
			{
				using (Stream input = await response.Content.ReadAsStreamAsync(token).ConfigureAwait(false))
				using (FileStream output = File.Create(part_path))
				{
					int count;
					while ((count = await input.ReadAsync(buffer, 0, buffer.Length, token).ConfigureAwait(false)) > 0)
					{
						await output.WriteAsync(buffer, 0, count, token).ConfigureAwait(false);
						received += count;
						if (length > 0)
							active_pogress = (float)received / length;
					}
				}
				File.Move(part_path, local_path, true);
			}
			finally
			{
				if (File.Exists(part_path))
					File.Delete(part_path);
			}
			active_pogress = 1;
			return local_path;
		});
	}

	public static void cancel(string url)
	{
		lock (running)
		{
			CancellationTokenSource source;
			if (running.TryGetValue(url, out source))
				source.Cancel();
		}
	}

	static async Task<string> send(string url, HttpMethod method, HttpContent content, Func<HttpResponseMessage, CancellationToken, Task<string>> read)
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
			throw new HttpRequestException("Network not reachable: " + url);

		CancellationTokenSource source = new CancellationTokenSource();
		lock (running)
		{
			running[url] = source;
		}
		try
		{
			using (HttpRequestMessage request = new HttpRequestMessage(method, url) { Content = content })
			using (HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, source.Token).ConfigureAwait(false))
			{
				response.EnsureSuccessStatusCode();
				return await read(response, source.Token).ConfigureAwait(false);
			}
		}
		finally
		{
			lock (running)
			{
				if (running.TryGetValue(url, out CancellationTokenSource current) && current == source)
					running.Remove(url);
			}
			source.Dispose();
		}
	}
}
