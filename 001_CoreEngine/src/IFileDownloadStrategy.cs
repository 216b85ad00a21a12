/*
 * Contract that FileDownloadManager implements: start a file download and register per-file begin
 * and completion callbacks.
 */
using System;

public interface IFileDownloadStrategy {
	void LoadAsync(string fileName, string destinationSubFolder = "");
	void RegisterOnDownloadBegin(string fileName, Action<CoreEngine.BundleManager.FileDownload> callback);
	void RegisterOnDownloadCompleted(string fileName, Action<string> callback);
}
