/*
 * Extension methods that start a Coroutine<T> wrapper on a MonoBehaviour with optional success and
 * error callbacks.
 */
using System;
using System.Collections;
using UnityEngine;

namespace CoreEngine.CoroutineExtension
{
    public static class MonoBehaviorExt
    {
        public static Coroutine<T> StartCoroutine<T>( this MonoBehaviour obj, IEnumerator coroutine ) 
        {
            return StartCoroutine<T>(obj, coroutine, null, null);
        }

        public static Coroutine<T> StartCoroutine<T>( this MonoBehaviour obj, IEnumerator coroutine, Action success, Action<string> error ) 
        {
            var wrappedCoroutine = new Coroutine<T>();            
            // The Unity handle is stored in mCoroutine so callers can yield on it before reading
            // Value.
            wrappedCoroutine.mCoroutine = obj.StartCoroutine( wrappedCoroutine.InternalRoutine( coroutine, success, error ));
            return wrappedCoroutine;
        }
    }
}
