/*
 * Plays a two-stage reward animation on a serialized Animation and then calls the completion
 * callback. AnnounceAndCollect starts the announcement clip and a coroutine on CoroutineHelper,
 * which chains the collection clip after it.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using CoreEngine;

[Serializable]
public class RewardAnnouncer
{
		private const string AnnouncementAnim = "AnnouncePrize";
		private const string CollectionAnim = "CollectPrize";

		public ResourceType Type { get; set; }

		public string QuantityLabel {
				set {
						mQuantityLabel.text = value;
				}
		}

		public Image Icon;

		[SerializeField]
		private Animation mAnimation;

		[SerializeField]
		private Text mQuantityLabel;

		public void AnnounceAndCollect (Action onCompleted)
		{
				mAnimation.Play (AnnouncementAnim);
				CoroutineHelper.StartCoroutine (Collect (onCompleted));
		}

		private IEnumerator Collect (Action onCompleted)
		{
				yield return new WaitForEndOfFrame ();

				// Each wait uses the clip length read from the Animation, so onCompleted fires
				// about announce length plus collect length plus two frame ends after the call.
				// onCompleted is invoked without a null check.
				yield return new WaitForSeconds (mAnimation [AnnouncementAnim].length);

				mAnimation.Play (CollectionAnim);

				yield return new WaitForEndOfFrame ();

				yield return new WaitForSeconds (mAnimation [CollectionAnim].length);

				onCompleted ();
		}
}
