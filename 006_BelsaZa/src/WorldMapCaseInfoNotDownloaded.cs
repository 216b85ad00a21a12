/*
 * Not-downloaded state of the case info popup; its button starts the download.
 */
using UnityEngine;
using UnityEngine.UI;

using BelsaZa;

public class WorldMapCaseInfoNotDownloaded : WorldMapCaseInfoState
{
    public override void OnButtonClicked()
    {
        mParent.OnDownloadCase();
    }
}
