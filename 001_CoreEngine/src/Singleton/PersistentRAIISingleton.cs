using UnityEngine;

namespace CoreEngine
{
	/// <summary>
	/// A self-creating singleton that outlives scene loads.
	/// </summary>
	public abstract class PersistentRAIISingleton<T> : RAIISingleton<T> where T : MonoBehaviour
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
