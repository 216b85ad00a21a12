/*
 * Holds one message row's item view and ad view, the data it was set up with, and two coroutines
 * that animate the row. MoveUp slides the row up by a set distance over mMoveUpDuration seconds.
 * Hide plays the "Hide" clip, waits for it to finish, rewinds it, and deactivates the object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MessageViewContainer : MonoBehaviour
{
    [SerializeField]
    private BelsaZa.MessageItemView mMessageItemView;
    [SerializeField]
    private BelsaZa.MailboxAdView mMailboxAdView;
    [SerializeField]
    private Animation mAnimation;
    [SerializeField]
    private float mMoveUpDuration = 0.2f;
    private const string HideAnimation = "Hide";

    public BelsaZa.MessageItemView MessageItemView
    {
        get { return this.mMessageItemView; }
    }

    public BelsaZa.MailboxAdView MailboxAdView
    {
        get { return this.mMailboxAdView; }
    }

    public BelsaZa.MessageItemData MessageItemData { get; private set; }

    public void Init(BelsaZa.MessageItemData data)
    {
        this.MessageItemData = data;
    }

    /// <summary>
    /// Must be run as a coroutine. If mMoveUpDuration is zero or less, the loop is skipped and the
    /// row jumps straight to the target.
    /// </summary>
    public IEnumerator MoveUp(float value)
    {
        var timeSpent = 0f;
        var posFrom = (Vector2)this.transform.localPosition;
        var posTo = (Vector2)this.transform.localPosition;
        posTo.y += value;
        
        // The time is clamped so the last step lands exactly on the target. For example, with 0.2
        // s and frames of 0.05 s, the fractions are 0.25, 0.5, 0.75 and 1.
        while(timeSpent < this.mMoveUpDuration)
        {
            timeSpent += Time.deltaTime;
            if(timeSpent > this.mMoveUpDuration)
            {
                timeSpent = this.mMoveUpDuration;
            }

            var pos = Vector2.Lerp(posFrom, posTo, timeSpent/this.mMoveUpDuration);
            // Assigning the Vector2 back to localPosition sets z to 0.
            this.transform.localPosition = pos;
            yield return new WaitForEndOfFrame();
        }

        this.transform.localPosition = posTo;
    }

    public IEnumerator Hide()
    {
        this.mAnimation.Play(HideAnimation);
        yield return new WaitForSeconds(this.mAnimation.GetClip(HideAnimation).length);
        // Rewinds the clip to its first frame and samples it before stopping. When the object is
        // activated again, it shows that first pose rather than the hidden end pose.
        this.mAnimation[HideAnimation].time = 0;
        this.mAnimation.Sample();
        this.mAnimation.Stop();

        this.gameObject.SetActive(false);
    }
}
