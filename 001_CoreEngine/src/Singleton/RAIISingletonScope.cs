using UnityEngine;

namespace CoreEngine
{
	/// <summary>
	/// Base of RAIISingleton&lt;T&gt;. Its nested RAIISingleton lets a subclass write
	/// RAIISingleton.HasInstance, without type arguments, for its own singleton.
	/// </summary>
	public abstract class RAIISingletonScope<T> : SceneSingleton<T> where T : MonoBehaviour
	{
		protected static class RAIISingleton
		{
			public static bool HasInstance
			{
				get { return RAIISingleton<T>.HasInstance; }
			}
		}
	}
}
