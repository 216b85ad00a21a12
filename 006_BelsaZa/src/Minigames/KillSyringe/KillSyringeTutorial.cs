/*
 * Runs a looping demo of the syringe minigame. A hand drags the cursor to an anchor, the target is
 * pushed back and shows its openings, the hand returns, and then it drags along a curve into the
 * target's center, where the victory effect plays. Each stage hands off to the next through
 * LerpTranslate callbacks or coroutines, and ResetMinigame restores the stored positions and
 * starts the demo again. StopTutorial takes effect only after one full demo: it sets
 * mStopTutorial, which the stages check so that the next reset closes the explanation box,
 * re-enables the controller's Animator and starts the real minigame.
 */
using System.Collections;
using CoreEngine;
using UnityEngine;

namespace Minigames.KillSyringe
{
	public class KillSyringeTutorial : Tutorial
	{
		private const float FirstStepTime = 0.75f;
		private const float OpeningShowTime = 1f;
		private const float SecondStepTime = 0.3f;
		private const float ThirdStepTime = 1.5f;
		private const float FXTime = 1.5f;
        
		private const float CursorWaitTime = 0.2f;
		private const float HandWaitTime = 0.3f;

		private const float FirstControlPointXOffset = 100;
		private const float SecondControlPointXOffset = 200;
		private const float ControlPointYOffset = 400;

		private KillSyringeMinigame mController;
		private KillSyringeCursor mCursor;
		private CursorManipulator mHand;
		/// <summary>
		/// Start positions captured once in SetupComponents; every reset snaps the hand, cursor and
		/// target back to them.
		/// </summary>
		private Vector3 mHandOrigin;
		private KillSyringeTarget mTarget;
		private Transform mHandTransform;
		private Vector3 mTargetPosition;

		private bool mStopTutorial;
		private bool mHasSeenTutorialOnce;
        
		public KillSyringeTutorial(TutorialData data, KillSyringeMinigame controller) : base(controller.TutorialBoxContainer)
		{
			this.mController = controller;
			// The Animator stays off during the demo and is re-enabled in ResetMinigame just
			// before the minigame starts.
			controller.GetComponent<Animator>().enabled = false;
			mController.OnTutorialCompleteClicked += StopTutorial;
            SetupComponents();
			InitializeValues(data);
		}

		private void SetupComponents()
		{
			mCursor = mController.TutorialCursor();
			mHand = mController.HandContainer();
			mHand.Cursor = mCursor;

			mHandTransform = mHand.transform;
			mHandOrigin = mHandTransform.position;

			mTarget = mController.Target;
			mTargetPosition = mTarget.transform.position;

			mHand.gameObject.SetActive(true);
			mCursor.gameObject.SetActive(true);
		}

		public override void Play()
		{
			base.Play();
			StartDemoSequence();
		}

		private void StartDemoSequence()
		{
            mHand.Drag = true;
			mHand.GetComponent<LerpTranslate>()
				.Translate(mHandTransform.position, mController.TutorialAnchor(), FirstStepTime, OnCursorCollide);
            
		}

		private void OnCursorCollide()
		{
			CoroutineHelper.StartCoroutine(ReturnCursor());
		}

		private IEnumerator ReturnCursor()
		{
			// The push vector is the hand origin minus the anchor, so an origin of (0,0) and an
			// anchor of (300,100) push along (-300,-100).
			mTarget.PushBack(mHandOrigin - mController.TutorialAnchor());
			mTarget.ShowOpenings(OpeningShowTime);
			if (mStopTutorial)
			{
				ResetMinigame();
				yield break;
			}

			yield return new WaitForSeconds(CursorWaitTime);
			mHand.Drag = false;
			if (mStopTutorial)
			{
				ResetMinigame();
				yield break;
			}
			yield return new WaitForSeconds(SecondStepTime);
			mHand.GetComponent<LerpTranslate>()
				.Translate(mHandTransform.position, mHandOrigin, SecondStepTime, OnHandReturn);
		}

		private void OnHandReturn()
		{
			CoroutineHelper.StartCoroutine(MoveToCenterOfTarget());
		}

		private IEnumerator MoveToCenterOfTarget()
		{
			mHand.Drag = true;
			float progress = 0f;
			float startTime = Time.time;
			// Both control points sit at y = 400, one 100 units left of the hand's start and the
			// other 200 units right of the target, which bows the path upward.
			Vector2 firstControlPoint = new Vector2(mHandTransform.position.x-FirstControlPointXOffset, ControlPointYOffset);
			Vector2 secondControlPoint = new Vector2(mTargetPosition.x+SecondControlPointXOffset, ControlPointYOffset);
			Bezier bezier = new Bezier(mHandTransform.position, firstControlPoint, secondControlPoint, mTargetPosition);
			while (progress < 1f)
			{
				// Progress is elapsed time over 1.5 s, so 0.75 s in gives 0.5; on the last pass it
				// can exceed 1, and the hand is then snapped onto the target after the loop.
				progress = (Time.time - startTime) / ThirdStepTime;
				Vector2 newPosition = bezier.GetPointAtTime(progress);
				// Assigning a Vector2 to the position sets z to 0.
				mHandTransform.position = newPosition;
				if (mStopTutorial)
				{
					ResetMinigame();
					yield break;
				}
				yield return new WaitForSeconds(0f);
			}
			mHandTransform.position = mTargetPosition;
			mTarget.ShowVictoryFX(true);
			DesactivateTutorialObjects();

			if (mStopTutorial)
			{
				ResetMinigame();
				yield break;
			}
			yield return new WaitForSeconds(FXTime);
			// Set only after a full pass, so StopTutorial ignores clicks during the first demo and
			// stays subscribed until then.
			mHasSeenTutorialOnce = true;
			ResetMinigame();
		}
        
		private void ResetMinigame()
		{
			mHandTransform.position = mHandOrigin;
			mCursor.transform.position = mHandOrigin;
			mTarget.transform.position = mTargetPosition;
			mTarget.ShowVictoryFX(false);
			if (mStopTutorial)
			{
				DesactivateTutorialObjects();
				mExplanationBoxView.CloseGui();
                mController.GetComponent<Animator>().enabled = true;
				mController.StartMinigame();
			}
			else
			{
				// This branch shows the hand and cursor again after DesactivateTutorialObjects hid
				// them, and then loops back into the demo.
				mCursor.gameObject.SetActive(true);
				mHand.gameObject.SetActive(true);
				mController.Cursor.EnableDrag();
				StartDemoSequence();
			}
		}

		public void StopTutorial()
		{
			if (mHasSeenTutorialOnce)
			{
                mController.OnTutorialCompleteClicked -= StopTutorial;
                mStopTutorial = true;
				mController.TutorialClickBounds().SetActive(false);
			}
		}

		private void DesactivateTutorialObjects()
		{
			mCursor.gameObject.SetActive(false);
			mHand.Drag = false;
			mHand.gameObject.SetActive(false);
		}
	}
}
