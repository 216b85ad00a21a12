/*
 * Downloads files listed in per-source catalogs and runs per-file callbacks around each download.
 * On Start it builds one FileSource per location from the assigned ServerConfig, starts each
 * source's catalog fetch as a coroutine, and registers itself with DownloadManager; OnDestroy
 * unregisters it. Sources are added before their catalogs arrive, so KnownFiles stays empty until
 * each fetch finishes. LoadAsync starts a FileDownload coroutine and then fires any begin callback
 * for that name, while NotifyDownloadCompleted fires the completion callback and drops it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CoreEngine.BundleManager {
	public class FileDownloadManager : MonoBehaviour, IFileDownloadStrategy {

		#region RemoteFile

		public class RemoteFile {

			#region Public properties

			public string Name { get; private set; }
			public string Path { get; private set; }
			public long TotalBytes { get; private set; }

			#endregion

			#region Constructor

			public RemoteFile(string name, string path, long totalBytes) {
				Name = name;
				Path = path;
				TotalBytes = totalBytes;
			}

			#endregion
		}

		#endregion

		#region FileSource

		//This class is a FILE source. Currently a URL-how, can be a local source
		internal class FileSource {

			#region Constants

			private const string FileData = "FileData.txt";

			#endregion

			#region Public properties

			public string BasePath { get; set; }

			#endregion

			#region Variables

			public IDictionary<string, RemoteFile> KnownFiles = new Dictionary<string, RemoteFile>();

			#endregion

			#region Methods

			public IEnumerator Initialize() {
				// Clearing first means a refresh empties the catalog until the new response is
				// parsed, and a failed fetch leaves it empty.
				KnownFiles.Clear();

				WWW www = new WWW(System.IO.Path.Combine(BasePath, FileData));
				yield return www;

				if(www != null && string.IsNullOrEmpty(www.error)) {
					using(var reader = new System.IO.StringReader(www.text))
						for(string line = string.Empty; (line = reader.ReadLine()) != null;) {
							// Each catalog line reads "name=path;size". A line with no '=' is
							// skipped, so an empty line does not end the read.
							string[] configs = line.Split('=');
							if(configs.Length < 2)
								continue;
							// Example: "ui=bundles/ui.unity3d;2048" gives name ui, path
							// bundles/ui.unity3d and 2048 bytes. With no ";size" part, or with a
							// size that does not parse, TotalBytes is 0.
							string[] infos = configs[1].Split(';');
							string name = configs[0].Trim();
							long size = 0;

							if(infos.Length > 1 && !long.TryParse(infos[1], out size))
								size = 0;

							RemoteFile file = new RemoteFile(name, infos[0].Trim(), size);
							// Dictionary.Add throws on a name that is already listed, which ends
							// the catalog read for that source.
							KnownFiles.Add(name, file);
						}
				} else if(www != null)
					Debug.LogWarning(System.IO.Path.Combine(BasePath, FileData) + " : " + www.error);
			}
			#endregion
		}

		#endregion

		#region Protected members

		//List of sources
		internal IList<FileSource> Sources = new List<FileSource>();

		//Callbacks that need to be notified when downloading an especific file
		private IDictionary<string, Action<string>> mOnFinishedCallbacks = new Dictionary<string, Action<string>>();

		//Callbacks that need to be notified when downloading an especific file - when the file download begins
		private IDictionary<string, Action<FileDownload>> mOnBeginCallbacks = new Dictionary<string, Action<FileDownload>>();
		
		#endregion

		#region Public methods

		public void Start() {
			// CurrentBundleLocations throws when no platform config or profile matches, which
			// aborts Start before the strategy is registered.
			var locationList = mServerConfig.CurrentBundleLocations;
			foreach(var location in locationList) {
				FileSource source = new FileSource();
				source.BasePath = location.mPath;
				StartCoroutine(source.Initialize());
				Sources.Add(source);
			}

			DownloadManager.RegisterFileDownloadStrategy(this);
		}

		public void RefreshMissingSources() {
			foreach(var source in Sources) {
				// Every source is fetched again, including ones that already loaded, and each one
				// clears its KnownFiles first.
				StartCoroutine(source.Initialize());
			}
		}

		public void OnDestroy() {
			DownloadManager.UnregisterFileDownloadStrategy(this);
		}

		public void LoadAsync(string fileName, string destinationSubFolder = "") {
			FileDownload download = new FileDownload(this);
			// The begin callback runs after the coroutine has started, and it is kept, so it fires
			// on every LoadAsync of that name.
			StartCoroutine(download.Download(fileName, destinationSubFolder));

			//If anyone is needed to be notified, notify them.
			if(mOnBeginCallbacks.ContainsKey(fileName))
				mOnBeginCallbacks[fileName](download);
		}

		public void RegisterOnDownloadBegin(string fileName, Action<FileDownload> callback) {
			// A second registration for the same file name throws, and begin callbacks are never
			// removed.
			mOnBeginCallbacks.Add(fileName, callback);
		}

		public void RegisterOnDownloadCompleted(string fileName, Action<string> callback) {
			mOnFinishedCallbacks.Add(fileName, callback);
		}

		public void NotifyDownloadCompleted(string fileName, string destination) {
			if(mOnFinishedCallbacks.ContainsKey(fileName)) {
				mOnFinishedCallbacks[fileName](destination);
				// Completion callbacks fire once. Because removal happens after the call, a
				// callback that registers itself again hits the existing key and throws.
				mOnFinishedCallbacks.Remove(fileName);
			}
		}

		#endregion

		#region Unity serialized variables
		[SerializeField]
		private ServerConfig mServerConfig;
		#endregion
	}

}
