/*
 * Configures the engine context for the Unity client. The base constructor gets the app revision,
 * client name, server address and capabilities, and the body registers a Unity logger at Info
 * level. A coroutine on the given MonoBehaviour copies the frame count into that logger every
 * frame. A FileCache in the persistent data path, created with a true flag, backs PersistentCache,
 * and one in the temporary cache path backs LocalCache.
 */
using System;
using System.Collections;

using CoreEngine;
using CoreEngine.Identification;
using CoreEngine.Loader;
using Taldavex.Data;

using Taldavex;
using Taldavex.Data;
using Taldavex.Logger;
using CoreEngine.Loader;
using Taldavex.Requests.Game;
using Taldavex.Responses.Game;

using SaveData;
using CoreEngine.Device;

public class TaldavexContext : UnityContext
{
    public TaldavexContext(UnityEngine.MonoBehaviour coroutineRunner, string ip, int port, UnityContext.Capabilities caps)
        : base(coroutineRunner, AppInfos.Revision, "HOPA2GameClient", ip, port, caps, "CLIENT_SECRET_PLACEHOLDER")
    {
        var logger = new UnityLogger();
        // The coroutine runs on coroutineRunner, so frame stamping stops if that object is
        // destroyed.
        coroutineRunner.StartCoroutine(UpdateLoggerFrame(logger));
        Logger.Register(logger, LogLevel.Info);
    }

    protected FileCache mEncryptedCache = new FileCache(UnityEngine.Application.persistentDataPath, true);
    protected FileCache mTempCache = new FileCache(PathUtils.TemporaryCachePath);

    public override Taldavex.SyncDataEntityCache LocalCache { get { return mTempCache; } }

    public override Taldavex.AsyncDataEntityCache PersistentCache { get { return mEncryptedCache; } }

    public override string DeviceIdentifier
    {
        get
        {
            return SystemInfoHelperBinding.UniqueID;
        }
    }

    public override string EncryptionKey
    {
        get
        {
            return "ENCRYPTION_KEY_PLACEHOLDER";
        }
    }
    /// <summary>
    /// Logs the exception text and returns true for every exception.
    /// </summary>
    public override bool Throw ( Exception ex )
    {
        Logger.Error ( ex.ToString () );
        return true;
    }


    /// <summary>
    /// Loops forever, yielding once per frame, and ends only when Unity stops the coroutine.
    /// </summary>
    static IEnumerator UpdateLoggerFrame ( UnityLogger logger )
    {
        while(true) {
            logger.CurrentFrame = UnityEngine.Time.frameCount;
            yield return null;
        }
    }
}
