/*
 * Displays one star in a chain of UI stars linked through nextStar, for a progress total where
 * each whole unit fills one star. InitStar sets the starting look with no animation. FillStar
 * animates the fill, then hands the same total to the next star; onCompleteAll runs once, from the
 * last star. OnCompleteFillAllAnimation swaps a full star to its foreground and sets
 * _hasIncreased. IncreaseStarCount reads that flag, so it only animates after that call, flying a
 * star image toward the star resource icon one star at a time.
 */
using System.Collections;
using BelsaZa;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class StarController : NamedMonoBehaviour
{
	// Assignments.
	[SerializeField] private Image         mStarBackGround = null;
	[SerializeField] private Image         mStarForeground = null;
	[SerializeField] private Image         mStarFill = null;
	[SerializeField] private Image         mStarFillOverlay = null;
	[SerializeField] private Text          mStarText = null;
	[SerializeField] private Text          mStarNew = null;
	[SerializeField] private RawImage      mStarParticleRenderer = null;
	[SerializeField] private ParticleSystem mStarParticle = null;
	[SerializeField] private Image 		   mStarMobile = null;
	/// <summary>
	/// Target scales for the flying star image: it grows to the big scale before moving and tweens
	/// toward the small scale on arrival.
	/// </summary>
	[SerializeField] private Vector3        mStarBigScale;
	[SerializeField] private Vector3        mStarSmallScale;
	[SerializeField] private RawImage 	   mStarDestinationParticleRenderer = null;
	[SerializeField] private ParticleSystem mStarDestinationParticle = null;


	// Controls.
	[SerializeField] private int             mStarNumber = 0;
	public float fadeTime = 0;
	public StarController nextStar = null;
	/// <summary>
	/// Set only by OnCompleteFillAllAnimation when the fill reached exactly 1; IncreaseStarCount
	/// skips stars where it is false.
	/// </summary>
	private bool _hasIncreased = false;
	private float realFill;
	/// <summary>
	/// Fill value shown by both fill images, kept apart from realFill so the percentage text can
	/// differ from the drawn fill.
	/// </summary>
	private float fillHack;
	private float starPosX;
	private float starPosY;
	public bool hasIncreased
	{
		get { return _hasIncreased; }
	}

	public void InitStar(float total)
	{
		// Example with total 2.4: star 0 and star 1 show only the foreground, star 2 gets fill 0.4
		// and text "40%", and star 3 gets fill 0 with its text left unchanged.
		if (mStarNumber < (int)total)
		{
			mStarBackGround.gameObject.SetActive(false);
			mStarFill.gameObject.SetActive(false);
			mStarFillOverlay.gameObject.SetActive(false);
			mStarForeground.gameObject.SetActive(true);
		}
		else
		{
			mStarBackGround.gameObject.SetActive(true);
			mStarFill.gameObject.SetActive(true);
			mStarFillOverlay.gameObject.SetActive(true);
			mStarFill.fillAmount = Mathf.Clamp01(total - mStarNumber);
			mStarFillOverlay.fillAmount = Mathf.Clamp01(total - mStarNumber);
			mStarForeground.gameObject.SetActive(false);
			if (total - mStarNumber > 0)
			{
				mStarText.text = (int)((total - mStarNumber) * 100 ) + "%";
			}
		}
	}

	private void OnEnable()
	{
		// Each active part tweens from its current color to white over fadeTime, so parts set up
		// with a transparent color fade in.
		if (mStarBackGround.gameObject.activeInHierarchy)
			DOTween.To(() => mStarBackGround.color, x => mStarBackGround.color = x, Color.white, fadeTime);
		if(mStarForeground.gameObject.activeInHierarchy)
			DOTween.To(() => mStarForeground.color, x => mStarForeground.color = x, Color.white, fadeTime);
		if(mStarFill.gameObject.activeInHierarchy)
			DOTween.To(() => mStarFill.color, x => mStarFill.color = x, Color.white, fadeTime);
		if(mStarText.gameObject.activeInHierarchy)
			DOTween.To(() => mStarText.color, x => mStarText.color = x, Color.white, fadeTime);
	}

	public void FillStar(float totalAmount, System.Action onCompleteAll)
	{
		// A star that is already full, or that the total does not reach, does no animation but
		// still passes control down the chain.
		if (!mStarForeground.gameObject.activeInHierarchy && totalAmount > mStarNumber)
		{
			// Example: total 2.7, star 2, current fill 0.4 gives 0.7 - 0.4 = 0.3; the animation
			// time equals that, so a whole star takes one second.
			float amountToFill = Mathf.Clamp01(totalAmount - mStarNumber) - mStarFill.fillAmount;
			var animationTime  = amountToFill;
			realFill = mStarFill.fillAmount;
			// A fill strictly between 0.9 and 1 is drawn as 0.9; the same cap is applied to the
			// tween target below.
			fillHack = mStarFill.fillAmount < 1f && mStarFill.fillAmount > 0.9f ? 0.9f : mStarFill.fillAmount;

			// The line tween lasts 0.1 seconds less than the fill, but never less than zero.
			MonoSingletonPrefab<BlueLineCtrl>.Instance.StartLineTween(RelativeViewPortPositions.Instance.GetStartVpPos(), RelativeViewPortPositions.Instance.GetEndVpPos(mStarNumber), Mathf.Max(animationTime - 0.1f, 0));
			var star_start = DOTween.To(() => mStarFillOverlay.color, x => mStarFillOverlay.color = x, Color.white, Mathf.Min(animationTime, 0.1f));
			var star = DOTween.To(() => fillHack, x => fillHack = x, mStarFill.fillAmount + amountToFill < 1 && mStarFill.fillAmount + amountToFill > 0.9f ? 0.9f : mStarFill.fillAmount + amountToFill, animationTime).OnUpdate(()=> { float fill = fillHack; mStarFill.fillAmount = fill; mStarFillOverlay.fillAmount = fill; });
			// The chain moves on only when this text tween completes. A target below 1, such as
			// 0.95, ends the fill at 0.9, so the "new" marker shows only when the fill lands
			// exactly on 1.
			DOTween.To(() => realFill, x => realFill = x, mStarFill.fillAmount + amountToFill, animationTime).OnUpdate(() => { mStarText.text = ((int)(realFill * 100)).ToString() + "%"; }).OnComplete(()=>
			{
				if (mStarFill.fillAmount == 1)
				{
					DOTween.To(() => mStarText.color, x => mStarText.color = x, Color.clear, 0.3f);
					mStarNew.gameObject.SetActive(true);
				}
				OnCompleteFill(totalAmount, onCompleteAll);
			});
		}
		else
		{
			OnCompleteFill(totalAmount, onCompleteAll);
		}
	}

	/// <summary>
	/// The last star calls onCompleteAll if it is not null; otherwise the call recurses into the
	/// next star with the same total.
	/// </summary>
	void OnCompleteFill(float totalAmount, System.Action onCompleteAll)
	{
		if (nextStar == null)
		{
			if (onCompleteAll != null)
				onCompleteAll();
		}
		else
			nextStar.FillStar(totalAmount, onCompleteAll);
	}

	public void OnCompleteFillAllAnimation()
	{
		// A partly filled star only fades out and hides its overlay, while an empty one is left as
		// it is.
		if (!mStarForeground.gameObject.activeInHierarchy)
		{
			if (mStarFill.fillAmount == 1)
			{
				_hasIncreased = true;
				mStarForeground.gameObject.SetActive(true);
				DOTween.To(() => mStarForeground.color, x => mStarForeground.color =x, Color.white, fadeTime).OnComplete(()=>
				{
					mStarBackGround.gameObject.SetActive(false);
					mStarFill.gameObject.SetActive(false);
					mStarFillOverlay.gameObject.SetActive(false);
				});
			}
			else if (mStarFill.fillAmount > 0)
			{
				DOTween.To(() => mStarFillOverlay.color, x => mStarFillOverlay.color = x, Color.clear, fadeTime).OnComplete(()=>
				{
					mStarFillOverlay.gameObject.SetActive(false);
				});
			}
		}
	}

	public void IncreaseStarCount(System.Action onComplete, bool WithCashAnim = true)
	{
        // Stars without the flag are passed over. The last star calls onComplete without a null
        // check.
        if (!_hasIncreased)
        {
            if (nextStar != null)
                nextStar.IncreaseStarCount(onComplete, WithCashAnim);
            else
                onComplete();
            return;
        }
        else
            StartCoroutine(IncreaseStarCountAsync(onComplete, WithCashAnim));
    }
    IEnumerator IncreaseStarCountAsync(System.Action onComplete, bool WithCashAnim = true)
    {
        // Moving to the last sibling draws this star above the other stars while it flies.
        transform.SetAsLastSibling();
        if (ResourcesView.HasInstance)
            mStarDestinationParticleRenderer.transform.position = ResourcesView.Instance.GetResourceIconPosition(ResourceType.Star);
        else
            mStarDestinationParticleRenderer.transform.position = Vector3.zero;

        if (WithCashAnim)
        {
            mStarParticleRenderer.gameObject.SetActive(true);
            mStarParticle.Play();
        }
        MasterAudio.PlaySoundAndForget("SCR_SCR_Star");
        mStarMobile.gameObject.SetActive(true);

        DOTween.To(() => mStarMobile.rectTransform.localScale, x => mStarMobile.rectTransform.localScale = x, mStarBigScale, 0.3f);
        // The waits match the tween lengths, so growing ends before moving starts and moving ends
        // before arrival.
        yield return new WaitForSeconds(0.3f);
        starPosX = mStarMobile.rectTransform.position.x;
        starPosY = mStarMobile.rectTransform.position.y;

        DOTween.To(() => starPosX, x => starPosX = x, mStarDestinationParticleRenderer.rectTransform.position.x, 0.5f).SetEase(Ease.OutCubic);
        // X eases OutCubic and Y moves linearly, which bends the path; both run for 0.5 seconds,
        // and the position is written only in this Y tween's update.
        DOTween.To(() => starPosY, x => starPosY = x, mStarDestinationParticleRenderer.rectTransform.position.y, 0.5f).SetEase(Ease.Linear).OnUpdate(() => { mStarMobile.rectTransform.position = new Vector3(starPosX, starPosY, 0); });
        yield return new WaitForSeconds(0.5f);
        if (WithCashAnim)
        {
            mStarParticleRenderer.gameObject.SetActive(false);
            mStarDestinationParticleRenderer.gameObject.SetActive(true);
            mStarDestinationParticle.Play();
        }
        DOTween.To(() => mStarMobile.rectTransform.localScale, x => mStarMobile.rectTransform.localScale = x, mStarSmallScale, 0.3f);
        // The shrink tween has only just begun when the image is hidden in the same frame.
        mStarMobile.gameObject.SetActive(false);
        if (WithCashAnim)
        {
            mStarDestinationParticleRenderer.gameObject.SetActive(false);
        }
        // Until the first-time flow is complete, the chain stops here and onComplete runs at once,
        // so later stars do not animate.
        if (nextStar != null && FTUEUtils.IsFtueCompleted)
            nextStar.IncreaseStarCount(onComplete, WithCashAnim);
        else
            onComplete();
    }
}
