/*
 * Implements IContext so that coroutines finish synchronously on the calling thread. Every member
 * except Run and Throw throws NotImplementedException, and each read of Context creates a new
 * instance.
 */
using System;
using System.Collections;
using System.Threading;
using Taldavex;
using Taldavex.Logger;

public class EditorSyncPromiseContext : IContext
{
	public static IContext Context { get { return new EditorSyncPromiseContext(); } }

	public LoggerAdapter Logger { get { throw new NotImplementedException(); } }
	public IWebHandler WebHandler { get { throw new NotImplementedException(); } }
	public SyncDataEntityCache LocalCache { get { throw new NotImplementedException(); } }
	public AsyncDataEntityCache PersistentCache { get { throw new NotImplementedException(); } }
	public string DeviceIdentifier { get { throw new NotImplementedException(); } }
	public string EncryptionKey { get { throw new NotImplementedException(); } }

	public void Run(IEnumerator co, float waitForSeconds = 0, string executionName = null)
	{
		// Steps the enumerator to completion, sleeping 10 ms between steps; yielded values are not
		// waited on or run.
		while (co.MoveNext())
		{
			Thread.Sleep(10);
		}
	}

	/// <summary>
	/// Rethrows the given exception, so it never returns normally.
	/// </summary>
	public bool Throw(Exception ex) { throw ex; }
	public string GetAbsolutePath(string relativePath) { throw new NotImplementedException(); }
}
