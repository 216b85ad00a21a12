using UnityEngine;

namespace CoreEngine
{
	/// <summary>
	/// A MonoBehaviour singleton that creates itself, on a new GameObject named after its type,
	/// the first time Instance is read while none exists.
	/// </summary>
	public abstract class RAIISingleton<T> : RAIISingletonScope<T> where T : MonoBehaviour
	{
		public static new T Instance
		{
			get
			{
				if (!HasInstance)
				{
					new GameObject(typeof(T).Name).AddComponent<T>();
				}
				return SceneSingleton<T>.Instance;
			}
		}
	}
}
