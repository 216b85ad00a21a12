/*
 * Extends a leaderboard row for the player's own entry and animates its climb past friends.
 * ScaleUp and ScaleDown tween the row's X position and uniform scale between two inspector values
 * over mTweenTime. Each MoveTo method plays a sound and slides the row's Y to a reference slot's Y
 * over mScrollTime. For the top three slots, it then swaps medal objects after a further
 * mTweenTime delay. TweenRank counts the displayed rank down step by step in a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardPlayerCtrl : LeaderboardFriendCtrl
{
    [SerializeField]
    [HeavyDutyInspector.ComplexHeader("Player Animation", HeavyDutyInspector.Style.Line, HeavyDutyInspector.Alignment.Center, HeavyDutyInspector.ColorEnum.White, HeavyDutyInspector.ColorEnum.Cyan)]
    protected float mBaseXPos;
    [SerializeField]
    protected float mTargetXPos;
    [SerializeField]
    protected float mTargetScale;
    [SerializeField]
    protected float mTweenTime;
    [SerializeField]
    protected float mScrollTime;

    [SerializeField]
    protected RectTransform mFirstPlace;
    [SerializeField]
    protected RectTransform mSecondPlace;
    [SerializeField]
    protected RectTransform mThirdPlace;
    [SerializeField]
    protected RectTransform mFourthPlace;

    public float tweenTime
    {
        get { return mTweenTime; }
    }

    public float scrollTime
    {
        get { return mScrollTime; }
    }

    public void ScaleUp()
    {
        // Only the X component is tweened. Y is read fresh on each step, so a vertical slide
        // running at the same time is kept.
        DOTween.To(() => rectTransform.anchoredPosition.x, x => rectTransform.anchoredPosition = new Vector2(x, rectTransform.anchoredPosition.y), mTargetXPos, mTweenTime);
        DOTween.To(() => rectTransform.localScale, x => rectTransform.localScale = x, new Vector3(mTargetScale, mTargetScale, mTargetScale), mTweenTime);
    }

    public void ScaleDown()
    {
        DOTween.To(() => rectTransform.anchoredPosition.x, x => rectTransform.anchoredPosition = new Vector2(x, rectTransform.anchoredPosition.y), mBaseXPos, mTweenTime);
        DOTween.To(() => rectTransform.localScale, x => rectTransform.localScale = x, Vector3.one, mTweenTime);
    }

    public void MoveToFirst()
    {
        MasterAudio.PlaySoundAndForget("Pass_A_Friend");
        // Reaching first place turns gold on and every other medal off. Second and third place
        // clear only the medals below them.
        DOTween.To(() => rectTransform.anchoredPosition.y, x => rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, x), mFirstPlace.anchoredPosition.y, mScrollTime).OnComplete(() =>
        {
            this.DelayedAction(() =>
            {
                mGold.SetActive(true);
                mSilver.SetActive(false);
                mBronze.SetActive(false);
                mDefault.SetActive(false);
            }, mTweenTime);
        });
    }

    public void MoveToSecond()
    {
        MasterAudio.PlaySoundAndForget("Pass_A_Friend");
        DOTween.To(() => rectTransform.anchoredPosition.y, x => rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, x), mSecondPlace.anchoredPosition.y, mScrollTime).OnComplete(() =>
        {
            this.DelayedAction(() =>
            {
                mSilver.SetActive(true);
                mBronze.SetActive(false);
                mDefault.SetActive(false);
            }, mTweenTime);
        });
    }

    public void MoveToThird()
    {
        MasterAudio.PlaySoundAndForget("Pass_A_Friend");
        DOTween.To(() => rectTransform.anchoredPosition.y, x => rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, x), mThirdPlace.anchoredPosition.y, mScrollTime).OnComplete(() =>
        {
            this.DelayedAction(() =>
            {
                mBronze.SetActive(true);
                mDefault.SetActive(false);
            }, mTweenTime);
        });
    }

    public void MoveToFourth()
    {
        MasterAudio.PlaySoundAndForget("Pass_A_Friend");
        // Fourth place has no medal change.
        DOTween.To(() => rectTransform.anchoredPosition.y, x => rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, x), mFourthPlace.anchoredPosition.y, mScrollTime);
    }

    public void TweenRank(long startRank, long endRank)
    {
        StartCoroutine(TweenRankEnum(startRank, endRank));
    }

    /// <summary>
    /// Shows every rank from startRank down to endRank inclusive, waiting before each one. The
    /// divisor is one more than the number of steps: with start 5 and end 3 there are three waits
    /// of scrollTime/4, so the count finishes a quarter of scrollTime early. If startRank is below
    /// endRank, nothing is shown.
    /// </summary>
    public IEnumerator TweenRankEnum(long startRank, long endRank)
    {
        for (long i = startRank; i >= endRank; i--)
        {
            yield return new WaitForSeconds(scrollTime / (startRank - endRank + 2));
            mRank.text = i.ToString();
        }
    }
}
