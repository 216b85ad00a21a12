/*
 * Thumbnail state for a locked scene. Entering it shows the lock layer, added stars are only
 * logged and dropped, and Unlock moves the parent into a new UnlockedThumbnail.
 */
using UnityEngine;
using Taldavex;
using Taldavex.Context;

public class LockedThumbnail : ThumbnailState
{
	public LockedThumbnail (Thumbnail parent)
	{
		mParent = parent;
	}

	public override void EnterState()
	{
		mParent.ShowLockLayer();
	}

	public override void LeaveState()
	{

	}

	public override void AddStar(float star)
	{
		TaldavexSingleton.Context.Logger.Silly("Cannot Add star, it is locked");
	}

	public override void Unlock()
	{
		mParent.ChangeState(new UnlockedThumbnail(mParent));
	}

}
