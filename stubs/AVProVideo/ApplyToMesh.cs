// Stands in for AVPro Video's ApplyToMesh and AudioOutput components.
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
	/// <summary>Shows the player's frames on this object's renderer material, or DefaultTexture while it has none.</summary>
	public class ApplyToMesh : MonoBehaviour
	{
		public MediaPlayer Player;
		public Texture DefaultTexture;

		void LateUpdate()
		{
			Renderer renderer = GetComponent<Renderer>();
			if (renderer == null) {
				return;
			}
			Texture texture = Player != null && Player.texture != null ? Player.texture : DefaultTexture;
			if (renderer.material.mainTexture != texture) {
				renderer.material.mainTexture = texture;
			}
		}
	}

	/// <summary>Names the player whose sound the AudioSource on this object plays (no sound is decoded here).</summary>
	public class AudioOutput : MonoBehaviour
	{
		public MediaPlayer Player;

		public void ChangeMediaPlayer(MediaPlayer player)
		{
			Player = player;
		}
	}
}
