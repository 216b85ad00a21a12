// Stand-in for the Master Audio plugin (DarkTonic.MasterAudio): plays nothing; keeps the mute flags, group volumes and the playlist state of each controller.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	/// <summary>
	/// Sound calls play nothing and answer false (no sound played).
	/// </summary>
	public class MasterAudio : MonoBehaviour
	{
		static readonly Dictionary<string, float> sGroupVolumes = new Dictionary<string, float>();

		public static bool MixerMuted { get; set; }
		public static bool PlaylistsMuted { get; set; }

		public static bool PlaySoundAndForget(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
		{
			return false;
		}

		public static bool PlaySound(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
		{
			return false;
		}

		public static void StopAllOfSound(string sType)
		{
		}

		public static void FadeOutAllOfSound(string sType, float fadeTime)
		{
		}

		public static void SetGroupVolume(string sType, float volumeLevel)
		{
			sGroupVolumes[sType] = volumeLevel;
		}

		public static void StartPlaylist(string playlistName)
		{
			foreach (PlaylistController pl in PlaylistController.Instances)
			{
				pl.StartPlaylist(playlistName);
			}
		}

		public static void StartPlaylist(string playlistControllerName, string playlistName)
		{
			PlaylistController pl = PlaylistController.InstanceByName(playlistControllerName);
			if (pl != null)
			{
				pl.StartPlaylist(playlistName);
			}
		}

		public static void StopAllPlaylists()
		{
			foreach (PlaylistController pl in PlaylistController.Instances)
			{
				pl.StopPlaylist();
			}
		}

		/// <summary>
		/// Fades end at once: the target volume is kept as the controller's volume.
		/// </summary>
		public static void FadePlaylistToVolume(string playlistControllerName, float targetVolume, float fadeTime)
		{
			PlaylistController pl = PlaylistController.InstanceByName(playlistControllerName);
			if (pl != null)
			{
				pl.PlaylistVolume = targetVolume;
			}
		}

		public static void FadeAllPlaylistsToVolume(float targetVolume, float fadeTime)
		{
			foreach (PlaylistController pl in PlaylistController.Instances)
			{
				pl.PlaylistVolume = targetVolume;
			}
		}
	}

	/// <summary>
	/// A music player of the scene; it registers itself while it exists. The controller name is
	/// its game object's name.
	/// </summary>
	public class PlaylistController : MonoBehaviour
	{
		static readonly List<PlaylistController> sInstances = new List<PlaylistController>();

		AudioSource mSource;

		public static List<PlaylistController> Instances
		{
			get
			{
				sInstances.RemoveAll(pl => pl == null);
				return sInstances;
			}
		}

		public static PlaylistController InstanceByName(string playlistControllerName)
		{
			return Instances.Find(pl => pl.ControllerName == playlistControllerName);
		}

		public string ControllerName { get { return name; } }
		public string PlaylistName { get; private set; }
		public bool HasPlaylist { get { return !string.IsNullOrEmpty(PlaylistName); } }
		public float PlaylistVolume { get; set; } = 1f;

		public AudioSource CurrentPlaylistSource
		{
			get
			{
				if (mSource == null)
				{
					mSource = GetComponent<AudioSource>() ?? gameObject.AddComponent<AudioSource>();
				}
				return mSource;
			}
		}

		void Awake()
		{
			if (!sInstances.Contains(this))
			{
				sInstances.Add(this);
			}
		}

		void OnDestroy()
		{
			sInstances.Remove(this);
		}

		internal void StartPlaylist(string playlistName)
		{
			PlaylistName = playlistName;
			CurrentPlaylistSource.time = 0f;
		}

		internal void StopPlaylist()
		{
			PlaylistName = null;
		}
	}

	/// <summary>
	/// A group of custom audio events (named by ICustomEventReceiver).
	/// </summary>
	public class AudioEventGroup
	{
	}
}
