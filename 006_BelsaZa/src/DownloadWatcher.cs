/// <summary>
/// The state graph that waits for a scene's bundles: NavigationController's download states send it
/// onDownloadCompleted, onWaitForDownload and onDownloadFailed.
/// </summary>
public class DownloadWatcher : PlayMakerFSM
{
}
