// Stand-in for the UnionAssets FLE event dispatcher (EventDispatcher, CEvent) that Stan's Android Native plugin builds on.
using System.Collections.Generic;
using UnityEngine;

namespace UnionAssets.FLE
{
	/// <summary>
	/// An event sent to DataEventHandlerFunction listeners (none is ever sent: nothing connects).
	/// </summary>
	public class CEvent
	{
	}

	public class EventDispatcher : MonoBehaviour
	{
		readonly Dictionary<string, List<EventHandlerFunction>> mListeners = new Dictionary<string, List<EventHandlerFunction>>();
		readonly Dictionary<string, List<DataEventHandlerFunction>> mDataListeners = new Dictionary<string, List<DataEventHandlerFunction>>();

		public void addEventListener(string eventName, EventHandlerFunction handler)
		{
			Get(mListeners, eventName).Add(handler);
		}

		public void addEventListener(string eventName, DataEventHandlerFunction handler)
		{
			Get(mDataListeners, eventName).Add(handler);
		}

		public void removeEventListener(string eventName, EventHandlerFunction handler)
		{
			Get(mListeners, eventName).Remove(handler);
		}

		public void removeEventListener(string eventName, DataEventHandlerFunction handler)
		{
			Get(mDataListeners, eventName).Remove(handler);
		}

		static List<T> Get<T>(Dictionary<string, List<T>> listeners, string eventName)
		{
			List<T> list;
			if (!listeners.TryGetValue(eventName, out list))
			{
				list = new List<T>();
				listeners[eventName] = list;
			}
			return list;
		}
	}
}
