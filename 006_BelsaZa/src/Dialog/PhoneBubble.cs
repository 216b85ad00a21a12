/*
 * Shows one chat bubble in a phone conversation: with no face icon it uses the Dexter bubble,
 * otherwise the speaker bubble with the icon, and each plays its own sound. Init clears both texts
 * and starts a coroutine that waits for loading to end, plays the bubble's appear animation, then
 * types the text through TextAnimatorUtils. CompleteFill finishes the typing at once, but only
 * after the appear animation has stopped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dialog
{
public class PhoneBubble : MonoBehaviour
{
	[SerializeField] private GameObject dexterBubble;
	[SerializeField] private Text dexterBubbleText;
	[SerializeField] private Text dexterBubbleTitle;
	[SerializeField] private GameObject speakerBubble;
	[SerializeField] private RawImage speakerImage;
	[SerializeField] private Text speakerBubbleText;
	[SerializeField] private Text speakerBubbleTitle;

	private TextAnimatorUtils mTextAnimatorUtils = new TextAnimatorUtils();

	public bool IsRevealing
	{
		// Also true while both texts are still empty, so the bubble counts as revealing from Init
		// until the first characters are typed, even before the animation helper starts playing.
		get { return mTextAnimatorUtils.IsPlaying || (string.IsNullOrEmpty(dexterBubbleText.text) && string.IsNullOrEmpty(speakerBubbleText.text)); }
	}

	public void Init(string title, string text, Texture2D faceIcon = null, Action onComplete = null)
	{
		dexterBubbleText.text = string.Empty;
		speakerBubbleText.text = string.Empty;

		if (faceIcon == null)
		{
			DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("Call_Text_Bubble_02");

			dexterBubble.SetActive(true);
			speakerBubble.SetActive(false);

			dexterBubbleTitle.text = title;
			StartCoroutine(PlayAnimEnum(dexterBubble.GetComponent<Animation>(), text, onComplete, true));
		}
		else
		{
			DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("Call_Text_Bubble_01");

			speakerBubble.SetActive(true);
			dexterBubble.SetActive(false);

			speakerImage.texture = faceIcon;
			// The icon is laid out at its texture size times sdMultiplier, for example 64x64
			// becomes 128x128 when the multiplier is 2.
			speakerImage.rectTransform.sizeDelta = new Vector2(speakerImage.texture.width * DialogSettings.sdMultiplier, speakerImage.texture.height * DialogSettings.sdMultiplier);
			speakerBubbleTitle.text = title;
			StartCoroutine(PlayAnimEnum(speakerBubble.GetComponent<Animation>(), text, onComplete, false));
		}
	}

	private IEnumerator PlayAnimEnum( Animation anim, string text, Action onComplete, bool isDexter)
	{
		while(LoadingController.IsLoading)
			yield return null;
		
		anim.Play();
		if (anim.clip != null)
			yield return new WaitForSeconds(anim.clip.length);
		else
			yield return null;

        if (NavigationController.LengthTextCheatIsEnable)
        {
            speakerBubbleTitle.text += " | length : " + TextAnimatorUtils.GetCharacterLengthWithtoutBalise(text);

        }
		
		if(isDexter)
			StartCoroutine(mTextAnimatorUtils.AnimWriteText(dexterBubbleText, text));
		else
			StartCoroutine(mTextAnimatorUtils.AnimWriteText(speakerBubbleText, text));


		// The callback fires right after typing is started, not when it ends, because
		// AnimWriteText runs as its own coroutine.
		if(onComplete != null)
			onComplete();
	}

	public void CompleteFill()
	{
		if (speakerBubble.activeSelf && !speakerBubble.GetComponent<Animation>().isPlaying
		    || dexterBubble.activeSelf && !dexterBubble.GetComponent<Animation>().isPlaying)
		{
			 mTextAnimatorUtils.CompleteFill() ;
		}
	}
}
}
