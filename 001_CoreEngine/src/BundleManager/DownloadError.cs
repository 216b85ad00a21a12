namespace CoreEngine.BundleManager
{
	/// <summary>
	/// Why a bundle download failed: no request object, no network, or any other error.
	/// </summary>
	public enum DownloadError
	{
		NullWWW,
		NoInternet,
		Generic,
	}
}
