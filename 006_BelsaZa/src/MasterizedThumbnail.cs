/*
 * Unlocked state for a mastered scene. It runs the base enter and leave steps, then shows or hides
 * the master badge, and uses its own click animation name.
 */
using UnityEngine;

public class MasterizedThumbnail : UnlockedThumbnail
{
	public const string MasteredAnimName = "HO_Mastered";

	public MasterizedThumbnail(Thumbnail parent) : base(parent)	{}

	protected override string OnClickAnimName
	{
		get
		{
			return "SelectHOThumbnailMastered";
		}
	}

	public override void EnterState()
	{
		base.EnterState();
		mParent.ShowMasterBadge();
	}

	public override void LeaveState()
	{
		base.LeaveState();
		mParent.HideMasterBadge();
	}
}
