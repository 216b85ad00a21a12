using System;
using System.Reflection;
using CoreEngine;
using UnityEngine;

namespace Minigames.Internal
{
	/// <summary>
	/// The running minigame, whatever its level data: Instance is the last minigame to wake, until it
	/// is destroyed. A minigame reports to the scene's MinigameController; the controller starts the
	/// intro and then the gameplay.
	/// </summary>
	public abstract class BaseMinigame : MonoBehaviour, IMinigame
	{
		private static BaseMinigame sInstance;

		public static BaseMinigame Instance
		{
			get { return HasInstance ? sInstance : null; }
		}

		public static bool HasInstance
		{
			get { return sInstance != null; }
		}

		public abstract MinigamePreset Preset { get; }

		protected MinigameController MinigameController
		{
			get { return MinigameController.Instance; }
		}

		protected virtual void Awake()
		{
			sInstance = this;
		}

		protected virtual void OnDestroy()
		{
			if (sInstance == this)
			{
				sInstance = null;
			}
		}

		public virtual void Start()
		{
		}

		public abstract void StartIntro();

		public abstract void StartGameplay();

		/// <summary>
		/// Clears the minigame's scene objects itself, for a scene change that skips the loading
		/// transition; nothing to clear here.
		/// </summary>
		public virtual void ManualSceneFlush()
		{
		}

		public void Completed()
		{
			MinigameController.Completed();
		}

		public void PositiveFeedback(Vector3 position)
		{
			MinigameController.PositiveFeedback(position);
		}

		public void MissedFeedback(Vector3 position)
		{
			MinigameController.MissedFeedback(position);
		}

		protected void FoundLastElement()
		{
			MinigameController.FoundLastElement();
		}

		/// <summary>
		/// Copies onto the level data the values of the remote preset with the same uid, taken from
		/// the registered MinigamePresets config whose preset type the level data derives from. Level
		/// data with no such preset keeps its own values.
		/// </summary>
		internal static void ApplyPreset(MinigamePreset levelData)
		{
			if (levelData == null || !SwrveDataManager.IsInstanciated)
			{
				return;
			}

			foreach (SwrveConfig config in SceneSingleton<SwrveDataManager>.Instance.SwrveConfigs)
			{
				foreach (object item in config.GetAllInstance())
				{
					MinigamePreset preset = item as MinigamePreset;
					if (preset == null || preset == levelData || preset.mUID != levelData.mUID || !preset.GetType().IsInstanceOfType(levelData))
					{
						continue;
					}

					for (Type type = preset.GetType(); type != typeof(object); type = type.BaseType)
					{
						foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						{
							field.SetValue(levelData, field.GetValue(preset));
						}
					}
					return;
				}
			}
		}
	}
}
