/*
 * Spends a resource to start tasks or buy a consumable. Each Start or Buy method first checks the
 * balance and, when it is short, runs the caller's low-resource path. Otherwise it locks GUI input
 * and calls InventoryItemBeenUsedReverse, which flies the cost from the clicked element to the
 * resource icon. A Finish method runs when the animation ends; it deducts the resource, calls the
 * success callback and queues tasks with NavigationController. The finish steps read the cost,
 * tasks, index, pack and event from fields set by the starter, so a second start before the
 * animation ends overwrites the state of the first.
 */
using BelsaZa;
using DarkTonic.MasterAudio;
using DexterUtils;
using Taldavex.Data;
using Taldavex.Promise;
using SaveData;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Taldavex.Data.Command;


public class LaunchTaskUtil
{
	private const int EnergyLowThresold = 20;

	/// <summary>
	/// The user is captured once here, and later balance checks and star spending go to this
	/// object.
	/// </summary>
	public LaunchTaskUtil(Func<ResourceType, Vector3> getResourceIconPosition, Action<ResourceType, int> fakeRemoveUserResource)
	{
		mGetResourceIconPosition = getResourceIconPosition;
		mFakeRemoveUserResource = fakeRemoveUserResource;
		mUser = TaldavexSingleton.Context.CurrentUser.Value;
	}

	int mCost;
	int mIndex;
	IList<TaskData> mTasks = new List<TaskData>();
	SaveData.UserData mUser;
	EconomyConfig.EnergyPack mPack;
	System.Action mOnStartTaskSuccess;
	Func <ResourceType, Vector3> mGetResourceIconPosition;
	Action<ResourceType, int> mFakeRemoveUserResource;
	UIEvent mLastEvent;

	/// <summary>
	/// Energy is only checked here; it is deducted in HoFinish after the animation. On low energy
	/// the fields are already overwritten, but input stays unlocked.
	/// </summary>
	public void StartHo(System.Action onSuccess, IList<TaskData> tasks, int index, bool mastered, System.Action onLowEnergy)
	{
		mTasks = tasks;
		mIndex = index;
		mOnStartTaskSuccess = onSuccess;
		mCost = mastered ? SwrveConfig.Get<EconomyConfig>().HoMasterEnergyCost : SwrveConfig.Get<EconomyConfig>().HoEnergyCost;

		if(mUser.Energy.Value < mCost)
		{
			onLowEnergy();
			return;
		}

		LockInputManager.DisableGUIInput(true);
		InventoryItemBeenUsedReverse(ResourceType.Energy, mCost, HoFinish);
	}

	/// <summary>
	/// With forceFree the animation is skipped, but mCost is still set, so StarwallFinish still
	/// adds the cost to the spent stars. resourceType only chooses which icon the animation
	/// targets.
	/// </summary>
	public void StartStarWall(System.Action onSuccess, IList<TaskData> tasks, ResourceType resourceType, int cost, bool forceFree, System.Action onLowStar, ICrimeSceneModel crimeSceneModel)
	{
		mOnStartTaskSuccess = onSuccess;
		mTasks = tasks;
		mCost = cost;

		LockInputManager.DisableGUIInput(true);

		if(forceFree)
		{
			StarwallFinish(crimeSceneModel);
		}
		else
		{
            InventoryItemBeenUsedReverse(resourceType, cost, () => StarwallFinish(crimeSceneModel));
		}
	}

	/// <summary>
	/// If the player has too few coins, the invite friend screen opens instead, and neither the
	/// callback nor the tasks run.
	/// </summary>
	public void StartTaskWithSocialCoin(System.Action onSuccess, IList<TaskData> tasks, int cost)
	{
        mOnStartTaskSuccess = onSuccess;
        mTasks = tasks;
        mCost = cost;

        if (TaldavexSingleton.Context.CurrentUser.Value.SocialCoins.Get() < cost)
        {
            GUILoaderUtils.LoadInviteFriend(null, null, true);
            return;
        }

        LockInputManager.DisableGUIInput(true);

        // SocialCoinFinish deducts the coins and moves on when the animation ends.
        InventoryItemBeenUsedReverse(ResourceType.SocialCoins, cost, SocialCoinFinish);
	}

	public void BuyConsumable(EconomyConfig.EnergyPack pack, System.Action callbackOnComplete)
	{
		mPack = pack;
        mOnStartTaskSuccess = callbackOnComplete;

		mLastEvent = UIEventManager.CurrentEvent;

		if (mUser.GetCaseData (NavigationController.CurrentCase).StarsLeft.Get () < pack.mStarCost)
        {
			LackResourceModel _lackResourceModel = new LackResourceModel (ResourceType.Star);
			// The shortage view's canvas order is raised by one so it draws above UI sharing its
			// original order.
			GUIManager.ShowUI<LackResourceView> (_lackResourceModel, () => { }, true, null, true, false, true).Then (view => { 
				view.gameObject.GetComponent<Canvas> ().sortingOrder += 1;
                }).Done ();
        }
        else
        {
			LockInputManager.DisableGUIInput(true);
			InventoryItemBeenUsedReverse(ResourceType.Star, pack.mStarCost, FinishConsumableFirstStep);
        }
	}

	/// <summary>
	/// During the first-time flow, if a queued scene loads, energy is spent and nothing is queued
	/// here. Otherwise a launch task carrying the played task and the spend payload is added.
	/// </summary>
	void HoFinish()
	{
        if(!FTUEUtils.IsFtueCompleted && NavigationController.LoadNextQueuedScene())
        {
			ResourcesHelper.SpendResource(ResourceType.Energy, "PlayHO", mCost);
            return;
        }

        // Leave hole for the launch task?
        if(SwrveConfig.Get<InvestigationConfig>().ShowDialogBeforeHoLaunch)
        {
            // The spend happens while the launch task is built, so energy is deducted once on
            // either branch. With tasks [A,B,C] and index 0, this gives [A, launch(A), B, C],
            // while the else branch gives [A, B, C, launch(A)].
            mTasks.Insert(mIndex + 1, new HoLaunchTask(mTasks[mIndex], ResourcesHelper.SpendResourceWithPayload(ResourceType.Energy, "PlayHO", mCost) as ResourcePayload));
        }
        else
        {
            mTasks.Add(new HoLaunchTask(mTasks[mIndex], ResourcesHelper.SpendResourceWithPayload(ResourceType.Energy, "PlayHO", mCost) as ResourcePayload));
        }

        mOnStartTaskSuccess();

		NavigationController.SetupQueuedTasks(mTasks);
        NavigationController.LoadNextQueuedScene();
	}

	/// <summary>
	/// In the first-time flow, if a queued scene loads, this returns without spending stars or
	/// calling the success callback.
	/// </summary>
	void StarwallFinish(ICrimeSceneModel crimeSceneModel)
	{
        if (!FTUEUtils.IsFtueCompleted && NavigationController.LoadNextQueuedScene())
        {
            return;
        }

        var addMinigame = false;
        var isLK = false;
        foreach (var task in mTasks)
        {
            // Each StarWall or NextCase task adds mCost again. A cost of 10 with one of each adds
            // 20 spent stars, and isLK keeps the value of the last star wall seen.
            if (task.Type == TaskData.TaskType.StarWall)
            {
                GameData.Instance.CompleteTask(task);
                CaseProgressionUtils.IsDirty = true;
                mUser.GetCaseData(NavigationController.CurrentCase).SpentStars.Value += mCost;
                addMinigame = true;
                isLK = (task as StarWallData).IsLK;
            }
            else if (task.Type == TaskData.TaskType.NextCase)
            {
                GameData.Instance.CompleteTask(task);
                mUser.GetCaseData(NavigationController.CurrentCase).SpentStars.Value += mCost;
            }
        }

        mOnStartTaskSuccess();

        // When a star wall was completed, no tasks are queued here; the unlock sequence or the
        // fragment check takes over.
        if (addMinigame)
        {
            if (isLK)
            {
                // lk
                crimeSceneModel.RegisterOnHoStateChangeEnded((int)HoState.EXPLODE_LK_START, () => ShowLKCaseTitle());
                // launch the sequence 
                crimeSceneModel.UnlockLK((int)HoState.EXPLODE_LK_START);
            }
            else
            {
                // normal background scene unlock
                CheckForAutoPlayedFragment(mTasks);
            }
        }
        else
        {
            NavigationController.SetupQueuedTasks(NavigationController.CheckForSyringeMinigameToAdd(mTasks));
            NavigationController.LoadNextQueuedScene();
        }
	}

    /// <summary>
    /// Fades all music to silence over 1.5 seconds and forces the LK title loading screen before
    /// checking for the fragment.
    /// </summary>
    private void ShowLKCaseTitle()
    {
        MasterAudio.FadeAllPlaylistsToVolume(0f, 1.5f);
        LoadingController.ForceSpecificLoading(LoadingController.LoadingScreenType.LKCaseTitle);
        CheckForAutoPlayedFragment(mTasks);
    }

    /// <summary>
    /// The balance is read again when the animation ends, so the deduction uses the value at that
    /// moment.
    /// </summary>
    void SocialCoinFinish()
    {
        int userSocialCoins = TaldavexSingleton.Context.CurrentUser.Value.SocialCoins.Value;
        TaldavexSingleton.Context.CurrentUser.Value.SocialCoins.Set(userSocialCoins - mCost);

        mOnStartTaskSuccess();

        NavigationController.SetupQueuedTasks(mTasks);
        NavigationController.LoadNextQueuedScene();
    }

    /// <summary>
    /// Charges the stars, completes the clicked to-do element and waits for its transition to
    /// finish before giving the item.
    /// </summary>
    void FinishConsumableFirstStep()
    {
        mUser.GetCaseData (NavigationController.CurrentCase).SpentStars.Value += mPack.mStarCost;

		ToDoConsumable toDoConsumable = mLastEvent.Sender.GetComponent<ToDoElement>() as ToDoConsumable;
        toDoConsumable.OnComplete();

        toDoConsumable.TransitionCompletedEvent += FinishConsumableSecondStep;
    }

    /// <summary>
    /// Gives one item of the pack's type, then unsubscribes so a later transition cannot grant it
    /// again.
    /// </summary>
    void FinishConsumableSecondStep()
    {
        SaveData.InventoryData.AddInventoryItem(mPack.mEnergyPackType, 1, true);


		ToDoConsumable toDoConsumable = mLastEvent.Sender.GetComponent<ToDoElement>() as ToDoConsumable;
		toDoConsumable.TransitionCompletedEvent -= FinishConsumableSecondStep;

		var consumableIcon = toDoConsumable.GetConsumableIcon().GetComponent<RectTransform>();
		Vector2 size = consumableIcon.GetComponent<RectTransform>().sizeDelta;
        // The icon's scaled half size: a 100x80 icon at scale 0.5 gives 25x20.
        Vector2 halfSize = new Vector2(size.x * consumableIcon.localScale.x, size.y * consumableIcon.localScale.y) / 2;

        Sprite consumableIconSprite = SwrveConfig.Get<EnergyImageMapping>().GetConsommableImage(mPack.mEnergyPackType);

		// The sprite flies from the consumable icon to the position returned for
		// ResourceType.None, and the success callback runs when it lands.
		ResourceTranslationFXGenerator.LaunchAnimationSequence(halfSize, 1, consumableIcon.position, 
            mGetResourceIconPosition(ResourceType.None), mOnStartTaskSuccess,
            false, null, null, consumableIconSprite, 0.6f);
    }

    private void CheckForAutoPlayedFragment(IList<TaskData> tasks)
    {
        // The result of the fragment check is ignored; Done is given the shared context.
        NavigationController.CheckForAutoPlayedFragment().Then(result => { })
            .Done(TaldavexSingleton.Context);
    }

    public void InventoryItemBeenUsedReverse(ResourceType resourceType, int resourceCost, System.Action onAnimEnded)
    {
        var lastEvent = UIEventManager.CurrentEvent;
        RectTransform destination = null;

        ToDoElement toDoElement = lastEvent.Sender.GetComponent<ToDoElement>();
        if (toDoElement != null)
        {
            destination = toDoElement.GetSpendResourcesDestination();
        }

        Thumbnail thumbnail = lastEvent.Sender.GetComponent<Thumbnail>();
        if(thumbnail != null)
        {
            destination = thumbnail.GetSpendResourcesDestination();
        }

        // if not use the button
        if (destination == null)
        {
            destination = lastEvent.Sender.GetComponent<RectTransform>();
        }

        // A zero cost or no destination runs the callback at once, with no animation.
        if (destination == null || resourceCost == 0)
        {
            onAnimEnded();
            return;
        }

        if (lastEvent == null)
        {
            return;
        }

        var resourceDestination = mGetResourceIconPosition(resourceType);

        // spawns animation bubble at clicked button to target bubble position 
        ResourceTranslationFXGenerator.LaunchAnimationSequence(destination.rect.size, resourceType, resourceCost, resourceDestination, destination.position, onAnimEnded, false, mFakeRemoveUserResource);
    }
}
