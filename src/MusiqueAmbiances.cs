/*
 * Loops the menu music and, on jingle, swaps it for a short success sound.
 */
using UnityEngine;
public class MusiqueAmbiances : MonoBehaviour {
	public static MusiqueAmbiances I {
		get {
			// Each access runs a fresh scene search, since nothing is cached.
			return FindObjectOfType<MusiqueAmbiances>();
		}
	}
	public RefAudioClip musique_menu;
	public RefAudioClip sfx_goodJob;
	void Start() {
		SoundEventManager.I.PlayLoop(musique_menu);
	}
	public void jingle() {
		SoundEventManager.I.StopLoopNow(musique_menu);
		// Start is handed to Play, so the menu loop restarts when Play invokes it.
		SoundEventManager.I.Play(sfx_goodJob, Start);
	}
}
