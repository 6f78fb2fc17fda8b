// Stand-in for the product's servers, on loopback: the CDN (bundles, content files, the ad list), the
// platform API (app config, latest bundle, incident reports), the logging, answer and remote-instruction
// URLs, the analytics endpoint, S3-style storage of uploads and the Parse server.
// Every request is appended to requests.log in the data folder, printed, and kept in Server.requests.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

public class ServerRequest
{
	public string method, path, query, body;
	public NameValueCollection headers;
}

public static class Server
{
	public static string base_url = string.Empty;
	public static string data_folder = string.Empty;
	public static List<ServerRequest> requests = new List<ServerRequest>();
	/// <summary>Remote instructions queued by POST /remote/queue and not yet handed to a poll of /remote.</summary>
	public static List<JsonObject> instructions = new List<JsonObject>();
	/// <summary>A content path (e.g. "/content/images/x.png") served slowly, in ten parts 0.2 s apart, as over a poor network.</summary>
	public static string slow_path;

	static HttpListener listener;
	public static readonly object sync = new object();
	static readonly Dictionary<string, string> types = new Dictionary<string, string> {
		{ ".json", "application/json" }, { ".png", "image/png" }, { ".jpg", "image/jpeg" }, { ".jpeg", "image/jpeg" },
		{ ".mp4", "video/mp4" }, { ".wav", "audio/wav" }, { ".mp3", "audio/mpeg" }, { ".ogg", "audio/ogg" }, { ".txt", "text/plain" } };

	/// <summary>Listens on http://localhost:PORT/ (port 0 picks a free one) and returns the base URL, without a trailing slash.</summary>
	public static string start(int port, string data_folder)
	{
		if (port == 0)
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		Server.data_folder = Path.GetFullPath(data_folder);
		base_url = "http://localhost:" + port;
		lock (sync)
		{
			requests.Clear();
			instructions.Clear();
		}
		listener = new HttpListener();
		listener.Prefixes.Add(base_url + "/");
		listener.Start();
		var l = listener;
		Task.Run(async () =>
		{
			while (l.IsListening)
			{
				HttpListenerContext c;
				try { c = await l.GetContextAsync(); } catch (Exception) { return; }
				_ = Task.Run(() => handle(c));
			}
		});
		return base_url;
	}

	public static void stop()
	{
		listener?.Close();
		listener = null;
	}

	static void handle(HttpListenerContext c)
	{
		var q = c.Request;
		var ms = new MemoryStream();
		q.InputStream.CopyTo(ms);
		byte[] body = ms.ToArray();
		string path = Uri.UnescapeDataString(q.Url.AbsolutePath), text = Encoding.UTF8.GetString(body);
		string shown = text.Length > 4096 ? text.Substring(0, 4096) + "..." : text;
		string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + q.HttpMethod + " " + q.RawUrl + " " + Regex.Replace(shown, @"[\x00-\x1f]", " ");
		lock (sync)
		{
			requests.Add(new ServerRequest { method = q.HttpMethod, path = path, query = q.Url.Query.TrimStart('?'), body = text, headers = new NameValueCollection(q.Headers) });
			File.AppendAllText(Path.Combine(data_folder, "requests.log"), line + "\n");
		}
		Console.WriteLine(line);
		try
		{
			route(c, q.HttpMethod, path, body, text);
		}
		catch (Exception e)
		{
			Console.WriteLine(e);
			reply(c, 500, "text/plain", e.Message);
		}
	}

	static void route(HttpListenerContext c, string method, string path, byte[] body, string text)
	{
		string[] parts = path.Trim('/').Split('/');
		bool get = method == "GET" || method == "HEAD";
		if (get && parts[0] == "bundles" && parts.Length == 2)
			serve(c, Path.Combine("bundles", parts[1] + ".json"));
		else if (get && parts[0] == "content")
			serve(c, path.TrimStart('/'));
		else if (get && path == "/ads")
			serve(c, "ads.json");
		else if (method == "POST" && path == "/api/platform/app_config")
			reply(c, 200, "application/json", new JsonObject { ["data"] = new JsonObject {
				["enable_event_tracking"] = true, ["force_no_request"] = false, ["force_downgrade"] = false,
				["max_enduser"] = false, ["max_datapoint"] = false, ["max_prediction"] = false, ["max_local_file_access"] = false,
				["logging_api_url"] = base_url + "/logging", ["answer_api_url"] = base_url + "/answer", ["remote_api_url"] = base_url + "/remote",
				["package_hash"] = form(c.Request, text)["package_hash"] ?? string.Empty, ["grade"] = 10 } }.ToJsonString());
		else if (method == "POST" && path == "/api/bundle/get_latest")
			serve(c, Path.Combine("bundles", Path.GetFileName(form(c.Request, text)["project_id"] ?? string.Empty) + ".json"));
		else if (method == "POST" && (path == "/api/platform/incident_report" || path == "/logging" || path == "/answer"))
			reply(c, 200, "application/json", "{\"status\":\"ok\"}");
		else if (method == "POST" && path == "/remote/queue")
			queue(c, text);
		else if (path == "/remote")
			poll(c, text);
		else if (parts[0] == "analytics")
			reply(c, 200, "text/plain", "ok");
		else if (parts[0] == "storage" && parts.Length > 2)
			storage(c, method, Path.Combine(parts.Skip(1).ToArray()), body);
		else if (method == "POST" && parts[0] == "parse" && parts.Length > 1)
			parse(c, parts[parts.Length - 1], text);
		else
			reply(c, 404, "text/plain", "not found");
	}

	/// <summary>Form fields of a urlencoded or multipart body.</summary>
	static NameValueCollection form(HttpListenerRequest q, string text)
	{
		if (!(q.ContentType ?? string.Empty).StartsWith("multipart/"))
			return HttpUtility.ParseQueryString(text);
		var fields = new NameValueCollection();
		foreach (Match m in Regex.Matches(text, "name=\"?([^\";\\r\\n]+)\"?[^\\r\\n]*\\r\\n(?:[^\\r\\n]+\\r\\n)*\\r\\n(.*?)\\r\\n--", RegexOptions.Singleline))
			fields[m.Groups[1].Value] = m.Groups[2].Value;
		return fields;
	}

	/// <summary>Queues one instruction (e.g. {"code": "change_scene", "media": "media_garden"}); it gets an _id and active
	/// unless given. With viewing_id or package_hash set it goes only to a poll carrying the same value.</summary>
	static void queue(HttpListenerContext c, string text)
	{
		var instruction = JsonNode.Parse(text).AsObject();
		instruction["_id"] ??= random_id();
		instruction["active"] ??= true;
		lock (sync) instructions.Add(instruction);
		reply(c, 200, "application/json", instruction.ToJsonString());
	}

	/// <summary>Answers a list holding the oldest queued instruction that fits the poll's package_hash and viewing_id, and
	/// takes it off the queue (the game acts on one instruction per poll); an empty list when none is queued.</summary>
	static void poll(HttpListenerContext c, string text)
	{
		var option = text.Trim().StartsWith("{") ? JsonNode.Parse(text) : null;
		bool fits(JsonObject i, string key) => string.IsNullOrEmpty(i[key]?.ToString()) || i[key].ToString() == option?[key]?.ToString();
		JsonObject next;
		lock (sync)
		{
			next = instructions.FirstOrDefault(i => fits(i, "package_hash") && fits(i, "viewing_id"));
			instructions.Remove(next);
		}
		reply(c, 200, "application/json", next == null ? "[]" : "[" + next.ToJsonString() + "]");
	}

	/// <summary>S3-style object store under data/storage/{bucket}/{key}; PUT bodies sent aws-chunked are decoded.</summary>
	static void storage(HttpListenerContext c, string method, string key, byte[] body)
	{
		string file = Path.Combine(data_folder, "storage", key);
		var h = c.Request.Headers;
		if (method == "PUT")
		{
			if ((h["x-amz-content-sha256"] ?? string.Empty).StartsWith("STREAMING-") || (h["Content-Encoding"] ?? string.Empty).Contains("aws-chunked"))
				body = unchunk(body);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllBytes(file, body);
		}
		else if (!(method == "GET" || method == "HEAD") || !File.Exists(file))
		{
			reply(c, 404, "text/plain", "not found");
			return;
		}
		else
			body = File.ReadAllBytes(file);
		c.Response.AddHeader("ETag", "\"" + Convert.ToHexStringLower(MD5.HashData(body)) + "\"");
		reply(c, 200, "application/octet-stream", method == "PUT" ? Array.Empty<byte>() : body);
	}

	/// <summary>Body of an aws-chunked upload: "hex-size[;chunk-signature=...]\r\n bytes \r\n" until a zero-size chunk.</summary>
	static byte[] unchunk(byte[] data)
	{
		var output = new MemoryStream();
		int i = 0;
		while (i < data.Length)
		{
			int end = i;
			while (end + 1 < data.Length && !(data[end] == '\r' && data[end + 1] == '\n')) end++;
			int size = Convert.ToInt32(Encoding.ASCII.GetString(data, i, end - i).Split(';')[0].Trim(), 16);
			if (size == 0) break;
			output.Write(data, end + 2, size);
			i = end + 2 + size + 2;
		}
		return output.ToArray();
	}

	/// <summary>Parse object creation: the object, with its new objectId and createdAt, becomes one line of data/parse/{name}.jsonl.</summary>
	static void parse(HttpListenerContext c, string name, string text)
	{
		var item = JsonNode.Parse(text).AsObject();
		var created = new JsonObject { ["objectId"] = random_id(), ["createdAt"] = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'") };
		item["objectId"] = created["objectId"].ToString();
		item["createdAt"] = created["createdAt"].ToString();
		Directory.CreateDirectory(Path.Combine(data_folder, "parse"));
		lock (sync) File.AppendAllText(Path.Combine(data_folder, "parse", Path.GetFileName(name) + ".jsonl"), item.ToJsonString() + "\n");
		reply(c, 201, "application/json", created.ToJsonString());
	}

	/// <summary>A data file, with "{{base_url}}" in JSON files replaced by this server's base URL.</summary>
	static void serve(HttpListenerContext c, string relative)
	{
		string file = Path.Combine(data_folder, relative), ext = Path.GetExtension(file).ToLowerInvariant();
		if (!File.Exists(file))
		{
			reply(c, 404, "text/plain", "not found");
			return;
		}
		byte[] data = ext == ".json" ? Encoding.UTF8.GetBytes(File.ReadAllText(file).Replace("{{base_url}}", base_url)) : File.ReadAllBytes(file);
		reply(c, 200, types.GetValueOrDefault(ext, "application/octet-stream"), data, "/" + relative == slow_path ? 10 : 1);
	}

	static string random_id()
	{
		const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
		return new string(Enumerable.Range(0, 10).Select(_ => chars[Random.Shared.Next(chars.Length)]).ToArray());
	}

	static void reply(HttpListenerContext c, int status, string type, string text) => reply(c, status, type, Encoding.UTF8.GetBytes(text));

	static void reply(HttpListenerContext c, int status, string type, byte[] data, int parts = 1)
	{
		var r = c.Response;
		r.StatusCode = status;
		r.ContentType = type;
		r.ContentLength64 = data.Length;
		for (int i = 0; i < parts && c.Request.HttpMethod != "HEAD"; i++)
		{
			if (i > 0) Thread.Sleep(200);
			r.OutputStream.Write(data, data.Length * i / parts, data.Length * (i + 1) / parts - data.Length * i / parts);
			r.OutputStream.Flush();
		}
		r.Close();
	}
}

static class Program
{
	/// <summary>dotnet run --project stubs/server -- [port] [data_folder] [slow content path]</summary>
	static void Main(string[] args)
	{
		int port = args.Length > 0 ? int.Parse(args[0]) : 8765;
		string url = Server.start(port, args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "data"));
		Server.slow_path = args.Length > 2 ? args[2] : null;
		Console.WriteLine("Server stand-in at " + url + "/ with data folder " + Server.data_folder);
		Thread.Sleep(Timeout.Infinite);
	}
}
