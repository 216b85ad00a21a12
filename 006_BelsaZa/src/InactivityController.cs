/*
 * Shows feedback to an idle player during a hidden-object search, using named timers in an
 * ActivityMonitor. Start reads the delays from ho_config, then registers with
 * HiddenObjectSceneController. The timers are created when finding starts, reset on each collected
 * object or shuffle, and removed when finding completes. When a timer expires, its handler plays a
 * particle effect at the helper or on a random chosen object, or raises booster feedback, and
 * reset handlers stop what is playing. Without a monitor, no callbacks or cheat action are set up.
 */
using System;
using Swrve.Messaging;
using UnityEngine;

public class InactivityController : MonoBehaviour
{
	[SerializeField]
	private float mHintInactiveDelay = 25f;

	[SerializeField]
	private float mObjectInactiveDelay = 20f;

	[SerializeField]
	private float mBoosterInactiveDelay;

	[SerializeField]
	private float mHintRecurringInterval = 7f;

	[SerializeField]
	private ActivityMonitor mMonitor;

	[SerializeField]
	private ParticleSystem mObjectInactivityFeedback;

	[SerializeField]
	private ParticleSystem mHintInactivityFeedback;

	[SerializeField]
	private ParticleSystem mHintRecurringFeedback;

	[SerializeField]
	private AnimationClip mInactivePulseScript;

	private HiddenObject mObjectHint;

	public void Start()
	{
		SetDelayValues();

		if (mMonitor == null)
		{
			return;
		}
		HiddenObjectSceneController.RegisterToObjectCollectedCallback(new Action<HiddenObject>(OnObjectCollected));
		HiddenObjectSceneController.RegisterOnStartFindingObject(new Action(CreateMonitors));
		HiddenObjectSceneController.RegisterOnShuffleObject(new Action(ResetMonitor));
		HiddenObjectSceneController.RegisterOnFindingObjectCompleted(new Action(StopMonitor));

		// The cheat adds the pulse clip to every pool object and clue in the scene's
		// HiddenObjectList.
		CheatMenu.AddAction("bounceAll", "BounceAll", KeyCode.I, AddBounceToAllObject);
	}
	public void OnDestroy()
	{
		CheatMenu.RemoveItem("bounceAll");
	}


	private void AddBounceToAllObject() {
		HiddenObjectList HOList = GameObject.FindObjectOfType<HiddenObjectList>();
		if (HOList != null)
        {
			foreach (HiddenObjectPool pool in HOList.mHiddenObjectsPools)
			{
				foreach (HiddenObject ho in pool.mHiddenObjects)
				{
					addAnimToObject(ho);
				}
			}
			foreach (ClueObject ho in HOList.mClues)
			{
				addAnimToObject(ho);
			}
		}
	}

	private void SetDelayValues()
	{
		ho_config hoConfig = SwrveConfig.Get<ho_config>();

		// The regular delays apply only once both FTUEUtils completion flags are set, and
		// otherwise the FTUE variants are used. The recurring interval comes from the same config
		// in either case.
		if (FTUEUtils.IsFtueCompleted && FTUEUtils.IsFtue2Completed)
		{
			mHintInactiveDelay = hoConfig.HintInactiveDelay;
			mObjectInactiveDelay = hoConfig.ObjectInactiveDelay;
			mBoosterInactiveDelay = hoConfig.BoosterInactiveDelay;
		}
		else
		{
			mHintInactiveDelay = hoConfig.HintInactiveDelayFTUE;
			mObjectInactiveDelay = hoConfig.ObjectInactiveDelayFTUE;
			mBoosterInactiveDelay = hoConfig.BoosterInactiveDelayFTUE;
		}

		mHintRecurringInterval = SwrveConfig.Get<ho_config>().HintRecurringInterval;
	}

	private void CreateMonitors()
	{
		// A delay of zero or less skips creating its monitor, which turns that feedback off.
		if (mHintInactiveDelay > 0f)
		{
			mMonitor.AddMonitor("Hint", mHintInactiveDelay, new Action(OnHintDelayEnd), new Action(OnHintReset), true);
		}
		if (mObjectInactiveDelay > 0f)
		{
			mMonitor.AddMonitor("Object", mObjectInactiveDelay, new Action(OnObjectDelayEnd), new Action(OnObjectReset), true);
		}
		if (mBoosterInactiveDelay > 0f)
		{
			mMonitor.AddMonitor("Booster", mBoosterInactiveDelay, new Action(OnBoosterDelayEnd), null, true);
		}
		if (mHintRecurringInterval > 0f)
		{
			mMonitor.AddMonitor("HintRecurring", mHintRecurringInterval, new Action(OnHintRecurringEnd), new Action(OnHintRecurringReset), true);
		}
	}

	private void StopMonitor()
	{
		mMonitor.RemoveMonitor("Hint");
		mMonitor.RemoveMonitor("Object");
		mMonitor.RemoveMonitor("Booster");
		mMonitor.RemoveMonitor("HintRecurring");
	}

	private void ResetMonitor()
	{
		mMonitor.Reset("Hint");
		mMonitor.Reset("Object");
		// Only three timers are reset here, and the Booster timer is not touched.
		mMonitor.Reset("HintRecurring");
	}

	private void OnObjectCollected(HiddenObject ho)
	{
		ResetMonitor();
	}

	private void OnHintDelayEnd()
	{
		// The feedback is skipped while it is already playing or while a tutorial instance exists.
		if (!mHintInactivityFeedback.isPlaying && !TutorialPlayer.HasInstance)
		{

            mHintInactivityFeedback.transform.position = HiddenObjectSceneController.GetHelperPosition();
            mHintInactivityFeedback.Play();
		}
	}

	private void OnObjectDelayEnd()
	{
		// Swap games hand the feedback to the scene controller and store no object hint.
		if (HiddenObjectSceneController.GetGameType() == HiddenObjectSceneController.GameType.Swap)
		{
			HiddenObjectSceneController.ShowSwapElementsInactive();
		}
		else
		{
			if (!mObjectInactivityFeedback.isPlaying && !TutorialPlayer.HasInstance)
			{
				var item = HiddenObjectSceneController.GetRandomChosenObject();
				if (item != null)
				{
					item.HasFeedback = true;

					Vector3 effectCenter = item.GetComponent<Collider2D>().bounds.center;
					mObjectInactivityFeedback.transform.position = effectCenter;
					// Parenting to the item keeps the effect on it. OnObjectReset later uses this
					// parent to find the pulse animation.
					mObjectInactivityFeedback.transform.parent = item.RectTransform;

					mObjectInactivityFeedback.Play();

					mObjectHint = item;
					addAnimToObject(item);
				}
			}
		}
	}
	private void addAnimToObject(HiddenObject item)
	{
		// Each call adds a new Animation component. Only the object-feedback path removes it
		// again, in OnObjectReset.
		Animation anim = item.gameObject.AddComponent<Animation>();
		anim.AddClip(mInactivePulseScript, mInactivePulseScript.name);
		anim.Play(mInactivePulseScript.name);
	}

	private void OnBoosterDelayEnd()
	{
		HiddenObjectSceneController.ActivateTacticalBoosterInactivityFeedback(true);
	}

	private void OnHintRecurringEnd()
    {
        // The recurring cue stays silent while the main hint feedback is playing.
        if (!mHintRecurringFeedback.isPlaying && !mHintInactivityFeedback.isPlaying && !TutorialPlayer.HasInstance)
        {

            mHintRecurringFeedback.transform.position = HiddenObjectSceneController.GetHelperPosition();
            mHintRecurringFeedback.Play();
        }
    }

	private void OnHintReset()
	{
		if (mHintInactivityFeedback.isPlaying)
		{
			mHintInactivityFeedback.Stop();
		}
	}

	private void OnObjectReset()
	{
		// Nothing happens unless feedback is playing on a stored object, so a reset before any
		// feedback does nothing.
		if (mObjectInactivityFeedback.isPlaying && mObjectHint != null)
		{
			mObjectHint.HasFeedback = false;
			mObjectHint = null;

			mObjectInactivityFeedback.Stop();

			Animation anim = mObjectInactivityFeedback.transform.parent.gameObject.GetComponent<Animation>();
			anim.Stop();

			// Sampling the clip at its end leaves the object in the clip's final pose before the
			// component is destroyed.
			mInactivePulseScript.SampleAnimation(anim.gameObject, mInactivePulseScript.length);

			Destroy(anim);

			// Moving the effect back under this controller detaches it from the item, so it no
			// longer moves or gets destroyed with the item.
			mObjectInactivityFeedback.transform.parent = gameObject.transform;
		}
	}

	private void OnHintRecurringReset()
	{
		if (mHintRecurringFeedback.isPlaying)
		{
			mHintRecurringFeedback.Stop();
		}
	}
}
