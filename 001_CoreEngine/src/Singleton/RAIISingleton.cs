using UnityEngine;

namespace CoreEngine
{
	/// <summary>
	/// A MonoBehaviour singleton that creates itself, on a new GameObject named after its type,
	/// the first time Instance is read while none exists.
	/// </summary>
	public abstract class RAIISingleton<T> : RAIISingletonScope<T> where T : MonoBehaviour
	{
		private static T mInstance;

		public static T Instance
		{
			get
			{
				if (mInstance == null)
				{
					new GameObject(typeof(T).Name).AddComponent<T>();
				}
				return mInstance;
			}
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
