/*
 * Abstraction of a loaded bundle: membership check, sync and async loading by name and type, and
 * unloading.
 */
using System;
using Object = UnityEngine.Object;

namespace CoreEngine.BundleManager
{
    public interface IAssetBundle
    {
        bool Contains( string name );

        Object Load( string name, Type type );

        AsyncResourceRequest LoadAsync(string name, Type type);

        void Unload( bool unloadAllLoadedObjects );
    }
}
