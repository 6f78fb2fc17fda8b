// Stands in for the Parse .NET SDK: the client setup, the current installation, and objects saved to
// {Server}classes/{className} over the Parse REST API.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

namespace Parse
{
	public class ParseClient
	{
		public struct Configuration
		{
			public string ApplicationId;
			public string Server;
		}

		internal static Configuration configuration;
		internal static readonly HttpClient http = new HttpClient();

		/// <summary>Sets the application and server, and makes the installation (its id kept in the persistent data folder).</summary>
		public static void Initialize(Configuration configuration)
		{
			ParseClient.configuration = configuration;
			string id_file = Path.Combine(Application.persistentDataPath, "parse_installation_id");
			string id = File.Exists(id_file) ? File.ReadAllText(id_file) : Guid.NewGuid().ToString();
			File.WriteAllText(id_file, id);
			ParseInstallation installation = new ParseInstallation();
			installation["installationId"] = id;
			ParseInstallation.CurrentInstallation = installation;
		}
	}

	public class ParseObject
	{
		static readonly JsonSerializerOptions json_options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public string ClassName { get; private set; }
		public string ObjectId { get; set; }

		public ParseObject(string className)
		{
			ClassName = className;
		}

		public object this[string key]
		{
			get { return values[key]; }
			set { values[key] = value; }
		}

		public bool ContainsKey(string key)
		{
			return values.ContainsKey(key);
		}

		/// <summary>
		/// Creates the object on the server and takes the ObjectId of the answer. Unsaved objects it points to are saved first.
		/// </summary>
		public async Task SaveAsync()
		{
			if (Application.internetReachability == NetworkReachability.NotReachable) {
				throw new HttpRequestException("The Internet connection appears to be offline.");
			}
			Dictionary<string, object> body = new Dictionary<string, object>();
			foreach (KeyValuePair<string, object> pair in values) {
				ParseObject pointee = pair.Value as ParseObject;
				if (pointee != null && pointee.ObjectId == null) {
					await pointee.SaveAsync();
				}
				body[pair.Key] = encode(pair.Value);
			}
			string url = ParseClient.configuration.Server.TrimEnd('/') + "/classes/" + ClassName;
			HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url);
			request.Headers.Add("X-Parse-Application-Id", ParseClient.configuration.ApplicationId);
			request.Content = new StringContent(JsonSerializer.Serialize(body, json_options), Encoding.UTF8, "application/json");
			HttpResponseMessage response = await ParseClient.http.SendAsync(request);
			response.EnsureSuccessStatusCode();
			using (JsonDocument answer = JsonDocument.Parse(await response.Content.ReadAsStringAsync())) {
				JsonElement id;
				if (answer.RootElement.TryGetProperty("objectId", out id)) {
					ObjectId = id.GetString();
				}
			}
		}

		static object encode(object value)
		{
			ParseObject pointee = value as ParseObject;
			if (pointee != null) {
				return new Dictionary<string, object> { { "__type", "Pointer" }, { "className", pointee.ClassName }, { "objectId", pointee.ObjectId } };
			}
			return value;
		}
	}

	public class ParseInstallation : ParseObject
	{
		/// <summary>Null until ParseClient.Initialize.</summary>
		public static ParseInstallation CurrentInstallation { get; internal set; }

		public ParseInstallation() : base("_Installation")
		{
		}
	}

	/// <summary>A file on the server; the project only checks values for this type.</summary>
	public class ParseFile
	{
	}
}
