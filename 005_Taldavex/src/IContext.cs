using System;
using System.Collections;
using Taldavex.Logger;

namespace Taldavex
{
    /// <summary>
    /// What the Taldavex code needs from its host: logging, the web transport, the entity caches,
    /// the device's identity and key, a place for files, and a runner for coroutines and promises.
    /// </summary>
    public interface IContext
    {
        LoggerAdapter Logger { get; }

        IWebHandler WebHandler { get; }

        SyncDataEntityCache LocalCache { get; }

        AsyncDataEntityCache PersistentCache { get; }

        string DeviceIdentifier { get; }

        string EncryptionKey { get; }

        /// <summary>
        /// Steps co until it ends: each frame, or every waitForSeconds seconds.
        /// </summary>
        void Run(IEnumerator co, float waitForSeconds = 0, string executionName = null);

        /// <summary>
        /// Reports a failure of a running coroutine; true stops that coroutine.
        /// </summary>
        bool Throw(Exception ex);

        string GetAbsolutePath(string relativePath);
    }
}
