/*
 * A single lazily created instance holds a base endpoint and credentials and sends form or JSON
 * POST requests through HttpTask. init, and set_credential for form posts, should run first; each
 * URL is the endpoint plus the given path. Failures are logged, and the callback gets the response
 * text only on success.
 */
using UnityEngine;
using System.Threading.Tasks;
using System;
using Parse;
using System.Collections.Generic;
public class ApiManager
{

	private static ApiManager instance = null;
	private string endpoint = string.Empty;
	private string username = string.Empty;
	private string apikey = string.Empty;

	private ApiManager ()
	{
	}

	public void init(string new_endpoint){
		this.endpoint = new_endpoint;
	}
	public void set_credential(string username, string apikey){
		this.username = username;
		this.apikey = apikey;
	}

	public Task<string> post(string url, Dictionary<string, string> post_data, Action<string> after_login_callback){
		string full_url = endpoint + url;
		// These keys are written into the caller's own dictionary, so it still holds the
		// credentials after the call.
		post_data ["username"] = this.username;
		post_data ["apikey"] = this.apikey;
		return HttpTask.post_async (full_url, post_data)
			.ContinueWith ((t) => {
				Debug.Log(t);
				if (t.Exception != null) {
					Debug.Log(t.Exception.ToString());
				} else {
					after_login_callback(t.Result);
				}
				// Returning the original task and unwrapping keeps its result or fault, so callers
				// still see a failure after it is logged.
				return t;
			}).Unwrap();
	}


	public Task<string> post_object(string url , object instance ,Action<string> after_login_callback){

		string full_url = endpoint + url;
		// Unlike post, no credentials are added; only the object's JSON is sent.
		string json = simple_json.JsonFill.instance_to_json_string (instance);
		return HttpTask.post_json_async (full_url, json)
			.ContinueWith ((t) => {
				if (t.Exception != null) {
					Debug.Log(t.Exception.ToString());
				} else {
					after_login_callback(t.Result);
				}
				return t;
			}).Unwrap();		
	}

	public static ApiManager get_instance(){
		if (instance == null) {
			instance = new ApiManager();
		}
		return instance;
	}
}
