/*
 * Error state of the case info popup: it hides the case thumbnail while shown, restores it when
 * left, and its button retries the download.
 */
using UnityEngine;
using UnityEngine.UI;

using BelsaZa;

public class WorldMapCaseInfoError : WorldMapCaseInfoState
{
    [SerializeField]
    private GameObject mCaseThumbnail;

    public override void EnterState(BelsaZa.WorldmapCaseInfoView parent)
    {
        base.EnterState(parent);
        mCaseThumbnail.SetActive(false);
    }

    public override void LeaveState()
    {
        base.LeaveState();
        mCaseThumbnail.SetActive(true);
    }

    public override void OnButtonClicked()
    {
        mParent.OnDownloadCase();
    }
}
