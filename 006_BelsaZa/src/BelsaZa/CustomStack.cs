/*
 * List used as a stack whose top is index zero; Pop and Peek return default(T) when it is empty.
 */
using System;
using System.Collections.Generic;

namespace BelsaZa
{
	[Serializable]
	public class CustomStack<T> : List<T>
	{
		public T Pop()
		{
			if (Count == 0)
			{
				return default(T);
			}
			T obj = this[0];
			RemoveAt(0);
			return obj;
		}

		public T Peek()
		{
			return Count == 0 ? default(T) : this[0];
		}

		public void Push(T obj)
		{
			Insert(0, obj);
		}
	}
}
