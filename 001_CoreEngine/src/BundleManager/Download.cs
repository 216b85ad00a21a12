/*
 * Tracks the fetch of one asset bundle for its owning DownloadStrategy. It starts either a
 * coroutine that loads through Unity's versioned cache with retries, or a direct load from a local
 * file, then records the outcome in CurrentState and fires the completion callback. The owner's
 * CurrentSimultaniousThread count goes up when a download starts and down when it stops, fails or
 * completes. A run counter lets StopDownload end a coroutine already in flight, and the loaded
 * bundle is exposed through a small IAssetBundle wrapper.
 */
namespace CoreEngine.BundleManager
{
	using System;
	using System.Collections;
	using UnityEngine;

	#region Class
	
/**
 * Implementation of IDownload
 */
	
	class Download : IDisposable, IDownload
	{
	#region Class
		
			 
		 /// <summary>
		 /// Adapts a Unity AssetBundle to IAssetBundle by forwarding each call.
		 /// </summary>
		 class UnityAssetBundle : IAssetBundle
		{
			readonly AssetBundle mBundle;
			public bool Contains( string name )
			{
				return mBundle.Contains (name);
			}

			public UnityEngine.Object Load( string name, Type type )
			{
				return mBundle.Load (name, type);
			}

			public AsyncResourceRequest LoadAsync( string name, Type type )
			{
				return new AssetBundleRequestWrapper(mBundle.LoadAsync (name, type));
			}

			public void Unload( bool unloadAllLoadedObjects )
			{
				mBundle.Unload (unloadAllLoadedObjects);
			}

			public UnityAssetBundle(AssetBundle bundle)
			{
				mBundle = bundle;
			}

			/// <summary>
			/// Adapts AssetBundleRequest to AsyncResourceRequest, with Priority read and written
			/// through.
			/// </summary>
			class AssetBundleRequestWrapper : AsyncResourceRequest
			{
				readonly AssetBundleRequest mBundleRequest;
				
				public override bool IsDone 
				{
					get{
						return mBundleRequest.isDone;
					}
				}

				public override UnityEngine.Object Asset
				{
					get
					{
						return mBundleRequest.asset;
					}
				}

				public override float Progress
				{
					get
					{
						return mBundleRequest.progress;
					}
				}

				public override int Priority 
				{
					get
					{
						return mBundleRequest.priority;
					}
					set
					{
						mBundleRequest.priority = value;
					}
				}

				public AssetBundleRequestWrapper(AssetBundleRequest bundleRequest)
				{
					mBundleRequest = bundleRequest;
				}
			}
		}
		#endregion
		#region Public Attributes
		#region Call Back Event

		/// <summary>
		/// Starts as an empty delegate so it can be invoked with no subscribers; null handlers are
		/// ignored on add and remove.
		/// </summary>
		Action<IDownload>  mOnCompleteCallback = delegate { };
		public event Action<IDownload> CompleteCallbackEvent
		{
			add
			{
				if ( value != null)
				{
					mOnCompleteCallback += value;
				}
			}
			remove
			{
				if ( value != null )
				{
					mOnCompleteCallback -= value;
				}
			}
		}
		#endregion
		public bool IsFailed
		{
			get 
			{ 
				return CurrentState == DownloadState.Failed; 
			}
		}
		public bool IsStarted
		{ 
			get
			{
				return (CurrentState == DownloadState.Started);
			}
		}
		public bool IsCompleted
		{
			get
			{
				return (CurrentState == DownloadState.Completed);
			}
		}
		public bool IsCached
		{
			get
			{
				// A completed download also counts as cached.
				return (IsCompleted || CurrentState == DownloadState.Cached);
			}
		}
		public long ReceivedBytes
		{
			get
			{
				// Estimated from progress and rounded up: 0.2501 of 1000 bytes gives 251.
				return Mathf.CeilToInt(Progress * TotalBytes);
			}
		}
		public long TotalBytes
		{
			get
			{
				return mTotalBytes;
			}
		}
		public float Progress
		{
			get 
			{
				// Progress is 1 once cached or completed, and 0 while a request reports an error
				// or none exists.
				if (IsCached)
				{
					return 1f;
				}
			
				if (mRequest != null)
				{
					if ( string.IsNullOrEmpty( mRequest.error ) == false )
					{
						return 0f;
					}
					return mRequest.progress;
				}
					
				return 0f;
			}
		}
		
		////////////////////////////////////////////////////////////////////////////////////////////////////////////////
		#endregion
		#region Internal Attributes
		
		
		internal string ID{get; private set;}
		internal BundleVersion Version
		{get{return mVersion;}}
		internal string Url
		{get{return mFilePath;}}
		internal ServerConfig.BundleLocation mBundleLocation;
		////////////////////////////////////////////////////////////////////////////////////////////////////////////////
		#endregion
		#region Private Attributes
		

		string     mFilePath;
		WWW        mRequest;
		DownloadStrategy mOwner;
		BundleVersion mVersion;
		float mStartedTime;
		int mTries = 0;
		long mTotalBytes;
		int mRunId;

		AssetBundle mLocalAssetBundle;

		private readonly DownloadState mUncachedDownloadState;
		private readonly Func<bool> mHasConnection;

		////////////////////////////////////////////////////////////////////////////////////////////////////////////////
		#endregion
		#region Private Interface
		internal Download( BundleData bundle, string url, DownloadStrategy owner, ServerConfig.BundleLocation bundleLocation, Func<bool> hasConnection = null, DownloadState uncachedDlState = DownloadState.NotDownloaded)
		{
			mBundleLocation = bundleLocation;
			ID = bundle.Name;
			mOwner = owner;
			mFilePath = url;
			mVersion = bundle.Version;
			mTotalBytes = bundle.Size;
			mUncachedDownloadState = uncachedDlState;

			// Starts as Cached when Unity's cache already holds this URL at the version's
			// identifier, otherwise in the state the caller chose. Without a connection check, a
			// connection is always assumed.
			CurrentState = Caching.IsVersionCached(mFilePath, mVersion.Identifier) ? DownloadState.Cached : mUncachedDownloadState;
			mHasConnection = hasConnection ?? (() => true);
		}
		public IAssetBundle Bundle 
		{ 	
			get
			{
				// A new wrapper is made on each read, preferring the live request's bundle over
				// one kept after completion or a local load.
				if(mRequest != null)
				{
					return new UnityAssetBundle(mRequest.assetBundle);
				}else if (mLocalAssetBundle != null)
				{
					return new UnityAssetBundle(mLocalAssetBundle);
				}
				return null;
			}
		}
		
		public DownloadState CurrentState { get; internal set; }	
		
		
		public void StartDownload()
		{
			// A second call while started is ignored, so the thread count is not raised twice.
			if (IsStarted)
			{
				return;
			}
		
			DebugLog("Download [Started] for File [" + ID + "] at path [" + mFilePath + "]");
			
			mTries = 0;
			mOwner.CurrentSimultaniousThread++;

			CurrentState = DownloadState.Started;
			mStartedTime = Time.time;

			// Outside the editor on Android every location goes through the cache coroutine.
			// Elsewhere only URL locations do, and the rest load synchronously, so the outcome and
			// callback happen before this method returns.
			if (!Application.isEditor && Application.platform == RuntimePlatform.Android)
			{
				mOwner.StartCoroutine(LoadAndCacheAsset());
			}else if (mBundleLocation == ServerConfig.BundleLocation.URL)
			{
				mOwner.StartCoroutine(LoadAndCacheAsset());
			}else
			{
				LoadLocalAsset();
			}
		}
		public void StopDownload()
		{
			DebugLog("Download [Stoped] for File [" + ID + "]");

			// Bumping the run id makes a running LoadAndCacheAsset exit at its next check, so it
			// cannot later complete or fail this download.
			mRunId++;
			mOwner.CurrentSimultaniousThread--;

			CurrentState = DownloadState.Stopped;

			if ( mRequest != null )
			{
				mRequest.Dispose();
			}
			mRequest = null;
			mLocalAssetBundle = null;
		}
		public void Unload()
		{
			// The owner is told first, then the bundle is unloaded while keeping objects already
			// loaded from it, and the state resets as in the constructor.
			mOwner.Unload(this);
			if (Bundle != null)
			{
				Bundle.Unload(false);
			}

			if ( mRequest != null )
			{
				mRequest.Dispose();
			}
			mRequest = null;
			mLocalAssetBundle = null;
			
			CurrentState = Caching.IsVersionCached(mFilePath, mVersion.Identifier) ? DownloadState.Cached : mUncachedDownloadState;
		}
		
		public void MarkAsUsed()
		{
			Caching.MarkAsUsed (mFilePath, mVersion.Identifier);
		}
		
		public void Dispose()
		{
			if (mRequest != null)
			{
				mRequest.Dispose ();
			}
			
			mLocalAssetBundle = null;
			mRequest = null;
		}
		public override int GetHashCode()
		{
			return ID.GetHashCode() ^ mVersion.GetHashCode();
		}
		public override string ToString ()
		{
			return string.Format ("[Download: ID={0}, Url={1}, Progress={2}, CurrentState={3}]", ID, mFilePath, Progress, CurrentState);
		}
		/// <summary>
		/// Leaves the thread count as is, since the slot taken in StartDownload is still held.
		/// </summary>
		void RetryDownload()
		{
			mTries++;
			mOwner.StartCoroutine(LoadAndCacheAsset());

			CurrentState = DownloadState.Started;
			mStartedTime = Time.time;
			DebugLog("Download [Retried] for File [" + ID + "] at path [" + mFilePath + "]");
		}
		
		void FailDownload()
		{
			CurrentState = DownloadState.Failed;

			mOwner.CurrentSimultaniousThread--;

			// The callback runs before the request is disposed, so handlers can still reach it
			// through Bundle.
			mOnCompleteCallback(this);
			
			var duration = Time.time - mStartedTime;

			if ( mRequest != null )
			{
				mRequest.Dispose();
			}
			mRequest = null;
			DebugLog("Download [Failed] for File [" + ID + "] in [" + duration + "] Secondes");
		}
		
		void CompleteDownload()
		{
			CurrentState = DownloadState.Completed;

			mOwner.CurrentSimultaniousThread--;

			mOnCompleteCallback(this);

			if ( mRequest != null ) 
			{
				// The bundle is kept before the request is disposed so that Bundle still works
				// afterwards.
				mLocalAssetBundle = mRequest.assetBundle;
				mRequest.Dispose();
				
			}
			mRequest = null;

			var duration = Time.time - mStartedTime;
			DebugLog("Download [Complete] for File [" + ID + "] in [" + duration + "] Secondes");
		}
		
		IEnumerator LoadAndCacheAsset()
		{
			// The run id at start is compared after each yield to notice StopDownload.
			var runId = mRunId;
			while(!Caching.ready)
			{
				yield return null;
				if (runId != mRunId)
				{
					yield break;
				}
			}

			// Read before the request is made, so a cached bundle is not failed by a lost
			// connection.
			var isCached = Caching.IsVersionCached(mFilePath, mVersion.Identifier);

			mRequest = WWW.LoadFromCacheOrDownload(mFilePath, mVersion.Identifier );

			if(mRequest == null)
			{
				FailDownload();
				yield break;
			}
				// Check if there is connection available before continuing, and stop otherwise

			while (!mRequest.isDone)
			{
				if (!mHasConnection() && !isCached)
				{
					FailDownload();
					yield break;
				}
				else
				{
					yield return null;
					if (runId != mRunId)
					{
						yield break;
					}
				}
			}

			if (mRequest.error != null)
			{
			
			// Retries until mTries reaches MaximumAttempt: with 2, the request runs three times
			// before FailDownload.
			if (mTries < mOwner.MaximumAttempt)
			{
			RetryDownload();
			}else
			{
				FailDownload ();
			}
			
			}else
			{
				CompleteDownload ();
			}
			
		}
		
		void LoadLocalAsset()
		{
			var filePath = mFilePath.Replace("file:///", string.Empty);
			#pragma warning disable
			mLocalAssetBundle = AssetBundle.CreateFromFile(filePath);
			#pragma warning restore
			if (mLocalAssetBundle == null)
			{
				FailDownload();
				return;
			}
			CompleteDownload();
		}

		static void DebugLog(string message)
		{
			Debug.Log(message);
		}
	#endregion
	}
	#endregion
}
