using UnityEngine;

namespace Minigames.Internal
{
	/// <summary>
	/// The scene side of a minigame: the running minigame reports to the controller of its scene
	/// through Instance, the last controller to wake.
	/// </summary>
	public abstract class MinigameController : MonoBehaviour, IMinigameController
	{
		private static MinigameController sInstance;

		public static MinigameController Instance
		{
			get { return sInstance; }
		}

		public virtual void Awake()
		{
			sInstance = this;
		}

		public virtual void OnDestroy()
		{
			if (sInstance == this)
			{
				sInstance = null;
			}
		}

		public abstract void Completed();

		public abstract void Ready();

		public abstract void PositiveFeedback(Vector3 position);

		public abstract void MissedFeedback(Vector3 position);

		public abstract void FoundLastElement(bool? doubled = null);
	}
}
