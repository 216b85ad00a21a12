/*
 * Maps the saved sound and music switches onto MasterAudio's mixer and playlist mute flags, and
 * carries music across focus loss. Start subscribes to settings changes, applies the current
 * settings, registers the iPod listener and sets IsInitialized. When the app loses focus or
 * pauses, each playlist that has one is recorded with its playback time and all playlists stop. On
 * regaining focus the mute flags are re-evaluated and, one second later, each recorded playlist
 * restarts at its saved time.
 */
using DarkTonic.MasterAudio;
using Taldavex.Data;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AudioSettingsManager  : MonoBehaviour {

	public static bool IsInitialized { get; private set; }
	private List<MusicData> mMusicDataContainer = new List<MusicData>();

	/// <summary>
	/// True while the app has focus. Because it starts true, the first focus-gain event does
	/// nothing, and repeated events cannot pause or resume twice.
	/// </summary>
	private bool mMusicHasBeenCheck = true;

	#region Init

	public void Start()
	{
		TaldavexSingleton.Context.CurrentSettings.OnChanged+=InitAudio;
		InitAudio(null, TaldavexSingleton.Context.CurrentSettings.Get());

		IPodHandler.RegisterUnityIPodCallbackListener();
		IsInitialized = true;
	}

	public void InitAudio(SaveData.LocalSettings oldValueIgnored, SaveData.LocalSettings settings)
	{
		MasterAudio.MixerMuted = !settings.SoundOn.Get();
		settings.SoundOn.OnChanged += (oldValue, newValue)=>
		                                 {
			// Later toggles also keep the mixer muted while iPod music is active.
			MasterAudio.MixerMuted = !newValue || IPodHandler.Active;
		};

		MasterAudio.PlaylistsMuted = !settings.MusicOn.Get();
		settings.MusicOn.OnChanged += (oldValue, newValue)=>
		{
			MasterAudio.PlaylistsMuted = !newValue || IPodHandler.Active;
		};

	}

	public void OnDestroy()
	{
		IsInitialized = false;
	}

	#endregion

	#region iPod Music

	private void OnApplicationFocus(bool focusStatus)
	{
		GiveFocusAction(focusStatus);
	}
	
	private void OnApplicationPause(bool focusStatus)
	{
		// OnApplicationPause passes true when pausing, so the value is inverted to mean "has
		// focus".
		GiveFocusAction(!focusStatus);
	}
	
	private void GiveFocusAction(bool applicationHasFocus)
	{
		if (applicationHasFocus)
		{
			if (mMusicHasBeenCheck == false)
			{
				mMusicHasBeenCheck = true;

				CheckMusicPlaying();
				
				StartCoroutine(ResumeMusic());
			}
		}
		else
		{
			if (mMusicHasBeenCheck == true)
			{
				mMusicHasBeenCheck = false;

				PauseMusic();
			}
		}
	}
	
	private void CheckMusicPlaying()
	{
        // Pour Apple pour les nouveaux iPod 5e generation, lorsque l'utilisateur met de la musique 
        // toutes les autres applications source audio doivent etre arretees.
        MasterAudio.MixerMuted = !TaldavexSingleton.Context.CurrentSettings.Get().SoundOn.Get() || IPodHandler.Active;
        MasterAudio.PlaylistsMuted = !TaldavexSingleton.Context.CurrentSettings.Get().MusicOn.Get() || IPodHandler.Active;
	}
	
	// Callback from iPod Handler to know if music got started or stopped
	public void IPodNotification(string message)
	{
		CheckMusicPlaying();
	}
	
	private void PauseMusic ()
	{
		// With no controllers, the saved list is emptied so the next resume has nothing to
		// restart.
		if(PlaylistController.Instances == null || PlaylistController.Instances.Count == 0)
		{
			mMusicDataContainer.Clear();
			return;
		}
		foreach (var pl in PlaylistController.Instances)
		{
			if (pl.HasPlaylist)
			{
				MusicData data = new MusicData();
				data.PlaylistName = pl.PlaylistName ;
				data.ControllerName = pl.ControllerName;
				data.MusicPauseTime = pl.CurrentPlaylistSource.time;
	
				mMusicDataContainer.Add(data);
			}
		}
		MasterAudio.StopAllPlaylists();
	}
	
	private IEnumerator ResumeMusic()
	{
		if (mMusicDataContainer.Count == 0)
			yield break;

		yield return new WaitForSeconds(1f);
		
		foreach (var music in mMusicDataContainer)
		{
			MasterAudio.StartPlaylist(music.ControllerName, music.PlaylistName);
			// The time is set after StartPlaylist, so playback continues from the pause point; a
			// controller with the saved name must still exist.
			PlaylistController.InstanceByName(music.ControllerName).CurrentPlaylistSource.time = music.MusicPauseTime;
		}
		mMusicDataContainer.Clear();
	}

	/// <summary>
	/// Snapshot of one stopped playlist: its controller, playlist name and playback time in
	/// seconds.
	/// </summary>
	private class MusicData
	{
		private float _musicPauseTime;
		private string _playlistName = string.Empty;
		private string _controllerName = string.Empty;
	
		public float MusicPauseTime {get{return _musicPauseTime;} set{ _musicPauseTime = value;}}
		public string PlaylistName{get{return _playlistName;} set { _playlistName = value;}}
		public string ControllerName{get{return _controllerName;} set { _controllerName = value;}}
	}

	#endregion


	/// <summary>
	/// Fades only after Start has run and while sound is on; otherwise the call is ignored.
	/// </summary>
	public static void FadePlaylistToVolume(string name, float volume, float time)
	{
		if(IsInitialized && TaldavexSingleton.Context.CurrentSettings.Get().SoundOn.Value)
		{
			MasterAudio.FadePlaylistToVolume(name, volume, time);
		}
	}
}
