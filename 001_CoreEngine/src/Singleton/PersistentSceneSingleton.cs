using UnityEngine;

namespace CoreEngine
{
	/// <summary>
	/// A scene singleton that outlives the scene it was placed in.
	/// </summary>
	public abstract class PersistentSceneSingleton<T> : SceneSingleton<T> where T : MonoBehaviour
	{
		public override void Awake()
		{
			base.Awake();
			if (Instance == this)
			{
				DontDestroyOnLoad(gameObject);
			}
		}
	}
}
