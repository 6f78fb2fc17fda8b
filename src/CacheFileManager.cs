using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// The download cache (Core.cache_file_manager): which URLs have a ready local file, and a queue
/// that downloads URLs one after another, calling back on the main thread.
/// </summary>
public class CacheFileManager
{
	/// <summary>
	/// Replaced rather than changed in place when an entry is added (downloads finish on other
	/// threads), so a reader always walks a whole list.
	/// </summary>
	public List<CacheFile> cache_files = new List<CacheFile>();

	/// <summary>
	/// Set once the user has accepted downloading over the mobile network.
	/// </summary>
	public bool allow_career_network = false;

	class Job
	{
		public string url;
		public Action<string> on_completed;
		public Action<string, float> on_progress;
	}

	List<Job> queue = new List<Job>();
	Job current_job;
	CacheFile current_file;
	Task current_task;
	float reported_progress;
	int jobs_total = 0;
	int jobs_done = 0;
	GameObject pump;

	public void add(CacheFile cache_file)
	{
		lock (this)
		{
			if (!cache_files.Contains(cache_file))
			{
				cache_files = new List<CacheFile>(cache_files) { cache_file };
			}
		}
	}

	/// <summary>
	/// The ready entry for a URL, or null. A local file left by an earlier run is registered as a
	/// ready entry, so CacheFileLoader reuses it instead of downloading again.
	/// </summary>
	CacheFile find_ready(string url)
	{
		CacheFile cache_file = cache_files.LastOrDefault(c => c.url == url);
		if (cache_file != null && !cache_file.require_download())
		{
			return cache_file;
		}
		cache_file = new CacheFile(url);
		if (!cache_file.is_exist())
		{
			return null;
		}
		cache_file.is_ready_to_use = true;
		add(cache_file);
		return cache_file;
	}

	public bool is_ready(List<string> urls)
	{
		return urls.All(url => find_ready(url) != null);
	}

	public CacheFile get_cache_file(string url)
	{
		return find_ready(url) ?? cache_files.LastOrDefault(c => c.url == url) ?? new CacheFile(url);
	}

	public bool is_online()
	{
		return Application.internetReachability != NetworkReachability.NotReachable && !Core.get_instance().is_offline();
	}

	public void accept_career_network()
	{
		allow_career_network = true;
	}

	/// <summary>
	/// Queues the URLs not cached yet and gives their count. Each one downloaded calls
	/// on_completed(url); a failed or cancelled one calls nothing. on_progress(url, 0..1) follows the
	/// running download.
	/// </summary>
	public int start(List<string> urls, Action<string> on_completed, Action<string, float> on_progress)
	{
		List<string> pending = urls.Distinct().Where(url => find_ready(url) == null).ToList();
		if (current_job == null && queue.Count == 0)
		{
			jobs_total = 0;
			jobs_done = 0;
		}
		foreach (string url in pending)
		{
			queue.Add(new Job { url = url, on_completed = on_completed, on_progress = on_progress });
		}
		jobs_total += pending.Count;
		if (pending.Count > 0 && pump == null)
		{
			pump = new GameObject("CacheFileManager");
			pump.AddComponent<CacheFileManagerPump>().manager = this;
			GameObject.DontDestroyOnLoad(pump);
		}
		return pending.Count;
	}

	public void cancel(List<string> urls)
	{
		jobs_done += queue.RemoveAll(job => urls.Contains(job.url));
		foreach (string url in urls)
		{
			HttpTask.cancel(url);
		}
	}

	/// <summary>
	/// 0..1 over the URLs of the current start() calls; 1 when nothing is pending.
	/// </summary>
	public float visual_progress()
	{
		if (current_job == null && queue.Count == 0)
		{
			return 1;
		}
		// Below 1 until the last completion has been reported.
		float running = current_job != null ? Mathf.Clamp01(HttpTask.active_pogress) : 0;
		return Mathf.Min((jobs_done + running) / jobs_total, 0.99f);
	}

	/// <summary>
	/// Called every frame by the pump: reports the running download and starts the next one.
	/// </summary>
	public void update()
	{
		if (current_job != null)
		{
			if (current_task.IsCompleted)
			{
				Job job = current_job;
				current_job = null;
				jobs_done++;
				if (current_file.is_ready_to_use)
				{
					add(current_file);
					report(job, 1);
					if (job.on_completed != null)
					{
						job.on_completed(job.url);
					}
				}
			}
			else if (HttpTask.active_pogress != reported_progress)
			{
				report(current_job, HttpTask.active_pogress);
			}
		}
		while (current_job == null && queue.Count > 0)
		{
			Job job = queue[0];
			queue.RemoveAt(0);
			if (find_ready(job.url) != null)
			{
				jobs_done++;
				if (job.on_completed != null)
				{
					job.on_completed(job.url);
				}
				continue;
			}
			current_job = job;
			current_file = new CacheFile(job.url);
			current_task = current_file.download();
			report(job, 0);
		}
	}

	void report(Job job, float progress)
	{
		reported_progress = progress;
		if (job.on_progress != null)
		{
			job.on_progress(job.url, progress);
		}
	}
}

/// <summary>
/// Runs the cache manager's queue from the frame loop; kept across scenes.
/// </summary>
public class CacheFileManagerPump : MonoBehaviour
{
	public CacheFileManager manager;

	void Update()
	{
		manager.update();
	}
}
