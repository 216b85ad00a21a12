using UnityEngine;
using System.Collections;

using Taldavex.Promise;
using Taldavex.Logger;

namespace Taldavex {
  /// <summary>
  /// Unity context Implements the IContext interface for interfacing with a Unity application.
  /// </summary>
  public abstract class UnityContext : IContext {
    protected MonoBehaviour mCoroutineRunner;

    /// <summary>
    /// Connection options as flags, for the constructor that takes them.
    /// </summary>
    [System.Flags]
    public enum Capabilities {
      Secure = 1,
      AnyCertificate = 2,
    }


    #region Constructor

    /// <summary>
    /// Constructor for the Unity context.
    /// </summary>
    /// <param name="coroutineRunner">A MonoBehaviour component that will be used to run the coroutine</param>
    /// <param name="version">Version string this peer uses to send messages.</param>
    /// <param name="localname">The local peer name this peer uses to send messages.</param>
    /// <param name="host">Host address to the Taldavex Host website.</param>
    /// <param name="port">Connection Port for the host.</param>
    /// <param name="secure">Whether the connection should be made securely (with SSL)</param>
    /// <param name="anyCertificate">Whether a validation callback is installed that accepts a host certificate validating without policy errors.</param>
    /// <param name="apiKey">Client api for the connection.</param>
    protected UnityContext(
      MonoBehaviour coroutineRunner,
      string version = "version:0.1",
      string localname = "hostname:localhost",
      string host = "localhost",
      int port = 19874,
      bool secure = false,
      bool anyCertificate = true,
      string apiKey = "YOUR_API_KEY") {
      mCoroutineRunner = coroutineRunner;
      // Seconds a promise may run before the runner starts logging warnings for it.
      PromiseWarnThreshold = 3f;
      
      Logger = new LoggerAdapter(version, localname);
      WebHandler = new UnityWebHandler(host, port, secure, anyCertificate, apiKey, version);
    }

    protected UnityContext(MonoBehaviour coroutineRunner, string version, string localname, string host, int port, Capabilities capabilities, string apiKey)
      : this(coroutineRunner, version, localname, host, port, (capabilities & Capabilities.Secure) != 0, (capabilities & Capabilities.AnyCertificate) != 0, apiKey) {
    }

    #endregion

    #region Implementing IContext

    abstract public AsyncDataEntityCache PersistentCache { get; }
    abstract public SyncDataEntityCache LocalCache { get; }

    abstract public string DeviceIdentifier { get; }
    abstract public string EncryptionKey { get; }

    public string GetAbsolutePath(string relativePath) {
      return System.IO.Path.Combine(Application.persistentDataPath, relativePath);
    }

    public LoggerAdapter Logger { get; protected set; }

    public IWebHandler WebHandler { get; protected set; }

    private const int MaxCoroutineDepth = 64;
    protected int mOverflowGuard = 0;

    public float PromiseWarnThreshold { get; set; }


    /// <summary>
    /// The execution of the method created to run the coroutine of the asynchronous operation.
    /// </summary>
    /// <param name="coroutine">Run through the executed operation.</param>
    /// <param name="waitForSeconds">Waiting until the executed operation completes.</param>
    /// <param name="executionName">The execution, pending for these operations to end.</param>
    private IEnumerator CoroutineRunner(IEnumerator coroutine, float waitForSeconds = 0, string executionName = null) {
      IPromise promise = coroutine as IPromise;
      float start = Time.realtimeSinceStartup;
      float lastWarning = Time.realtimeSinceStartup;
      bool hasWarned = false;

      bool hasNext = true;
      while (hasNext) {
        // Counts nested runner steps; a step that starts another coroutine synchronously raises
        // this before the outer step lowers it, so depth above 64 is reported through Throw and
        // the loop stops.
        mOverflowGuard++;
        if (mOverflowGuard > MaxCoroutineDepth) {
          mOverflowGuard--;
          Throw(new System.Exception("Over Maximum Coroutine Stack Limit : " + MaxCoroutineDepth));
          break;
        }
        try {
          hasNext = coroutine.MoveNext();
        }
        catch(System.ExecutionEngineException ex) {
          // ExecutionEngineException is rethrown directly rather than passed to Throw, so an
          // override of Throw cannot swallow it.
          throw ex;
        }
        catch (System.Exception ex) {
          // A true result from Throw ends this coroutine; false keeps stepping it. The base Throw
          // rethrows, so with it the coroutine ends through the exception.
          if (Throw(ex))
            break;
        }
        finally {
          // Lowered in finally so an exception from MoveNext never leaves the shared depth counter
          // raised.
          mOverflowGuard--;
        }
        
        if (hasNext) {
          // Once set, hasWarned stays true. It needs tracing on, a promise that does not ignore
          // the threshold, and more than PromiseWarnThreshold seconds since start; with 3 seconds,
          // a promise still running at 3.2 seconds starts warning.
          hasWarned = hasWarned || (PromiseExtensions.mPromiseTraceLevel != 0 && promise != null && !promise.IgnoreDurationThreshold && Time.realtimeSinceStartup - start > PromiseWarnThreshold);
          // Repeats the log at most once per threshold interval, for example at about 3, 6 and 9
          // seconds for a 3 second threshold.
          if (hasWarned && Time.realtimeSinceStartup - lastWarning > PromiseWarnThreshold) {
            lastWarning = Time.realtimeSinceStartup;
            // A completed promise whose MoveNext still returns true is logged as an error instead
            // of a slow-promise warning.
            if (promise.Completed)
              Logger.Error("Completed Promise's MoveNext says it isn't complete: " + promise.Trace());
            else
              Logger.Warn("Promise over duration threshold of " + PromiseWarnThreshold + " seconds. " + promise.Trace());
          }
          // Zero resumes on the next frame; any other value waits that many seconds between steps.
          if (waitForSeconds == 0.0f)
            yield return null;
          else
            yield return new WaitForSeconds(waitForSeconds);
        }
        else {
          if (promise != null && !promise.IgnoreDurationThreshold) {
            Logger.Silly("Promise Completed: " + promise.Trace());
          }
        }
      }
    }

    /// <summary>
    /// The execution of the method created to run the coroutine of the asynchronous operation.
    /// </summary>
    /// <param name="co">Run through the executed operation.</param>
    /// <param name="waitForSeconds">Waiting until the executed operation completes.</param>
    /// <param name="executionName">The execution, pending for these operations to end.</param>
    public virtual void Run(IEnumerator co, float waitForSeconds = 0, string executionName = null) {
      // Steps always run on the given MonoBehaviour, so they stop if that component is disabled or
      // destroyed.
      mCoroutineRunner.StartCoroutine(CoroutineRunner(co, waitForSeconds, executionName));
    }

    /// <summary>
    /// Calls the method the mechanism of exception management in favor of the operation fails.
    /// </summary>
    /// <param name="ex">Operation of exception management.</param>
    public virtual bool Throw(System.Exception ex) {
      throw ex;
    }

    #endregion
  }
}
