/*
 * Plays the marker unlock sound cue through MasterAudio when called.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class WorldmapMarkerSoundController : MonoBehaviour {

	public void MarkerUnlockSoundCue()
	{
		MasterAudio.PlaySoundAndForget("World_Map_Marker_Unlock");
	}
}
