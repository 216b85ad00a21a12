using UnityEngine;

namespace CoreEngine
{
	/// <summary>
	/// A MonoBehaviour placed in a scene that is reachable through Instance once it is awake.
	/// Instance is null while no such object exists; a second copy destroys itself.
	/// </summary>
	public abstract class SceneSingleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T mInstance;

		public static T Instance
		{
			get { return mInstance; }
		}

		public static bool HasInstance
		{
			get { return mInstance != null; }
		}

		public virtual void Awake()
		{
			if (mInstance != null && mInstance != this)
			{
				Destroy(gameObject);
				return;
			}
			mInstance = this as T;
		}

		public virtual void OnDestroy()
		{
			if (mInstance == this)
			{
				mInstance = null;
			}
		}
	}
}
