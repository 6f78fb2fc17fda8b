using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps textures loaded from Resources by path, so preloaded images show without loading again.
/// </summary>
public class ElsatorResourceManager
{
	protected static ElsatorResourceManager instance = null;

	Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();

	private ElsatorResourceManager()
	{
	}

	public static ElsatorResourceManager get_instance()
	{
		if (instance == null)
		{
			instance = new ElsatorResourceManager();
		}
		return instance;
	}

	/// <summary>
	/// Loads the texture into the cache, then calls done (at once).
	/// </summary>
	public void cache_texture_async(string path, Action done)
	{
		load_texture(path);
		if (done != null)
		{
			done();
		}
	}

	public Texture2D load_texture(string path)
	{
		Texture2D texture;
		if (!textures.TryGetValue(path, out texture) || texture == null)
		{
			texture = Resources.Load(path) as Texture2D;
			textures[path] = texture;
		}
		return texture;
	}
}
