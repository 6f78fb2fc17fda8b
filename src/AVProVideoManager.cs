/*
 * Attaches an AVPro MediaPlayer to a given object, then plays a video or stream on that object's
 * mesh, optionally with spatial audio. The manager is a lazily created singleton reached through
 * get_instance. load_and_play adds the player and registers an event listener. That listener binds
 * the video to the mesh once playback starts and does the looping itself. clear closes every
 * MediaPlayer in the scene.
 */
using UnityEngine;
using RenderHeads.Media.AVProVideo;
using System;

public class AVProVideoManager {

	protected static AVProVideoManager instance = null;
	private AVProVideoManager() {}

	public void clear(){
		Debug.Log ("[ElsaTor Video] Close All");
		// FindObjectsOfTypeAll also returns players on inactive objects, so those are closed too.
		MediaPlayer[] players = Resources.FindObjectsOfTypeAll<MediaPlayer> ();
		if( players != null && players.Length > 0){
			for(int i = 0; i < players.Length; i++){
				players [i].CloseVideo ();
			}
		}
	}

	public GameObject load_and_play(string path, bool loop = true, bool autoplay = true, GameObject target = null, 
		bool white = false, bool use_spatial = false)
	{
		GameObject target_not_null = target;

		// The texture is read before any player is attached, so it is the mesh's own texture,
		// later used as ApplyToMesh's DefaultTexture.
		Texture2D texture = target_not_null.GetComponent<Renderer>().material.mainTexture as Texture2D;
		Debug.Log("=== Texture:" + target_not_null.GetComponent<Renderer> ().material.mainTexture);
		MediaPlayer new_media_player = target_not_null.AddComponent<MediaPlayer>();

		Debug.Log("MediaPlayer " + path);

		// Paths with a URL scheme are marked absolute; any other path keeps the player's default
		// location.
		if( path.Contains("file://") || path.Contains("http://") || path.Contains("https://")){
			new_media_player.m_VideoLocation = MediaPlayer.FileLocation.AbsolutePathOrURL;
		}

		// setting the properties of the media player
		new_media_player.m_VideoPath = path;

		new_media_player.m_AutoStart = autoplay;
		// Built-in looping is turned off so that FinishedPlaying fires and the listener below can
		// run on_loop or rewind and replay.
		new_media_player.m_Loop = false;
		new_media_player.m_Loop_Manual = loop;

		new_media_player.Events.AddListener( delegate(MediaPlayer m, MediaPlayerEvent.EventType event_type, ErrorCode err){
			
			if( event_type == MediaPlayerEvent.EventType.FinishedPlaying ){
				if(loop){
					if(m.on_loop != null){
						// If we've customized the loop behavior...
						m.on_loop( m );
					}else{
						// Default behavior
						m.Rewind(false);
						m.Play();
					}
				}
			}else if( event_type == MediaPlayerEvent.EventType.Started ){

				//add the ApplyToMesh component
				ApplyToMesh apply_to_mesh = target.AddComponent<ApplyToMesh>();
				
				//now set the variables				
				apply_to_mesh.Player = new_media_player;
				apply_to_mesh.DefaultTexture = texture;
			}
		});

		if(use_spatial){
			// The AudioOutput is pointed at this player, so its sound plays through the
			// AudioSource added here.
			AudioSource source = target.AddComponent<AudioSource>();
			
			AudioOutput out_source = target.AddComponent<AudioOutput>();

			out_source.ChangeMediaPlayer(new_media_player);
		}
		return target_not_null;
	}

	public static AVProVideoManager get_instance()
	{
		if (instance == null) {
			instance = new AVProVideoManager ();
		}
		return instance;
	}

}
