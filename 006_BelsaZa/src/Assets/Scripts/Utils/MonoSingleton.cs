using UnityEngine;

namespace Assets.Scripts.Utils
{
    /// <summary>
    /// A MonoBehaviour that exists once: Instance creates it, on a new object kept across scene
    /// loads, the first time it is read.
    /// </summary>
    public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        private static T mInstance;

        public static T Instance
        {
            get
            {
                if (mInstance == null)
                {
                    var go = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(go);
                    mInstance = go.AddComponent<T>();
                }
                return mInstance;
            }
        }
    }
}
