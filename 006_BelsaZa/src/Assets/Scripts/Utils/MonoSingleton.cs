using CoreEngine;

namespace Assets.Scripts.Utils
{
    /// <summary>
    /// A MonoBehaviour that exists once: Instance creates it, on a new object kept across scene
    /// loads, the first time it is read.
    /// </summary>
    public abstract class MonoSingleton<T> : PersistentRAIISingleton<T> where T : MonoSingleton<T>
    {
    }
}
