/*
 * Wraps an enumerator run as a Unity coroutine so it can hand back a typed result. The first
 * yielded value of type T is stored and ends the run. An exception thrown by the enumerator is
 * stored and rethrown when Value is read.
 */
namespace CoreEngine.CoroutineExtension
{
	using System;
	using System.Collections;
	using UnityEngine;

	public class Coroutine<T>
	{
		public T Value
		{
			get
			{
				if ( mException != null )
				{
					throw mException;
				}
				return mReturnVal;
			}
		}

		public IEnumerator InternalRoutine( IEnumerator coroutine, Action success, Action<string> error )
		{
			while ( true )
			{
				try
				{
					if ( !coroutine.MoveNext() )
					{
						break;
					}
				}
				catch ( Exception e )
				{
					mException = e;
					if ( error != null )
					{
						error( e.ToString() );
					}
					break;
				}

				var yielded = coroutine.Current;
				if ( yielded is T )
				{
					mReturnVal = (T) yielded;
					if ( success != null )
					{
						success();
					}
					yield break;
				}
				yield return coroutine.Current;
			}
		}

		public Coroutine()
		{
		}

		public UnityEngine.Coroutine mCoroutine;
		private T mReturnVal;
		private Exception mException;
	}
}
