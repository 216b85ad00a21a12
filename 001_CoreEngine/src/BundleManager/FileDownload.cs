/*
 * Copies one named file into a subfolder of the temporary cache path, taking it from the first
 * manager source that lists the file and can deliver it, then reports the local path (or an empty
 * string) to FileDownloadManager. Download tries the sources in order, and skips the transfer when
 * the destination file already exists; otherwise it starts LoadImpl on the manager and polls a
 * completion flag each frame. Progress and the byte counts read the current request and file
 * entry.
 */
using System.Collections;
using System.IO;
using UnityEngine;

namespace CoreEngine.BundleManager
{
    public class FileDownload
    {
        public FileDownload(FileDownloadManager parent)
        {
            mParent = parent;
        }

        public long TotalBytes
        {
            get
            {
                if (mFile != null)
                {
                    return mFile.TotalBytes;
                }

                return 0;
            }
        }

        public long ReceivedBytes
        {
            // Rounded up; for example, a Progress of 0.25 on 1000 total bytes gives 250.
            get { return Mathf.CeilToInt(Progress * TotalBytes); }
        }

        public float Progress
        {
            // Reports 1 once the file exists locally or has been written, and 0 before a source is
            // chosen or after a request error.
            get
            {
                if (mFile != null)
                {
                    if (mFileDownloaded)
                    {
                        return 1;
                    }

                    if (null != mRequest && string.IsNullOrEmpty(mRequest.error))
                    {
                        return mRequest.progress;
                    }
                }

                return 0;
            }
        }

        public IEnumerator Download(string fileName, string destinationSubFolder = "")
        {
            // Copy file
            var destinationFullPath = string.Empty;
            var destination = Path.Combine(Application.temporaryCachePath, destinationSubFolder);

            // Sources are tried in the manager's order; if one fails, the loop continues to the
            // next source that lists the file.
            foreach (var source in mParent.Sources)
            {
                if (source.KnownFiles.ContainsKey(fileName))
                {
                    mDownloadFinished = false;
                    mFile = source.KnownFiles[fileName];
                    var sourcePath = Path.Combine(source.BasePath, mFile.Path);

                    // Otherwise copy file
                    destinationFullPath = Path.Combine(destination, Path.GetFileName(sourcePath));
                    // An existing file counts as downloaded without any check of its contents.
                    if (File.Exists(destinationFullPath))
                    {
                        mFileDownloaded = true;
                        break;
                    }

                    // Create the destination folder
                    Directory.CreateDirectory(destination);

                    mParent.StartCoroutine(LoadImpl(sourcePath, destinationFullPath));

                    // Waits until the end of each frame, until LoadImpl sets the flag.
                    while (!mDownloadFinished)
                    {
                        yield return new WaitForEndOfFrame();
                    }

                    if (mFileDownloaded)
                    {
                        break;
                    }
                }
            }

            // An empty path tells NotifyDownloadCompleted that no source delivered the file.
            if (!mFileDownloaded)
            {
                Debug.LogError("File not found in any sources");
                destinationFullPath = string.Empty;
            }

            mParent.NotifyDownloadCompleted(fileName, destinationFullPath);
        }

        private IEnumerator LoadImpl(string path, string destination)
        {
            mRequest = new WWW(path);

            yield return mRequest;

            if (null != mRequest && string.IsNullOrEmpty(mRequest.error))
            {
                // Writes the full response at once and replaces any existing file at the
                // destination.
                File.WriteAllBytes(destination, mRequest.bytes);
                mFileDownloaded = true;
            }
            else
            {
                Debug.LogWarning("Error for location " + path + "! " + mRequest.error);
                mFileDownloaded = false;
            }

            // Set after mFileDownloaded, so the polling loop in Download always reads the final
            // result.
            mDownloadFinished = true;
        }

        private FileDownloadManager mParent;
        private bool mDownloadFinished;
        private bool mFileDownloaded;

        private FileDownloadManager.RemoteFile mFile;
        private WWW mRequest;
    }
}
