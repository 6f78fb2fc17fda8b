using System;
using System.Collections.Generic;

/// <summary>
/// What must be downloaded before something can be shown: only files that are not cached yet
/// count, so urls are the ones to fetch and total is their size in bytes (the network dialog's
/// figure). The dialog and download screens read it from active_request.
/// </summary>
public class CacheFileRequest
{
	public static CacheFileRequest active_request = null;

	public bool required = false;
	public List<string> urls = new List<string>();
	public int total = 0;
	public Action next_callback;
	public Action cancel_callback;

	public void on_next()
	{
		if (next_callback != null)
		{
			next_callback();
		}
	}

	public void on_cancel()
	{
		if (cancel_callback != null)
		{
			cancel_callback();
		}
	}

	public void merge(ElsatorFile file, bool require_original)
	{
		merge(file.is_ready(require_original));
	}

	public void merge(CacheFileRequest request)
	{
		if (!request.required)
		{
			return;
		}
		required = true;
		int count = urls.Count;
		foreach (string url in request.urls)
		{
			if (!urls.Contains(url))
			{
				urls.Add(url);
			}
		}
		// A file met twice (one icon on several hotspots) is counted once; an unknown size (-1)
		// adds nothing.
		if (urls.Count > count)
		{
			total += Math.Max(request.total, 0);
		}
	}

	public string debug_print()
	{
		return "required: " + required + " total: " + total + " urls(" + urls.Count + "): " + string.Join(", ", urls);
	}
}
