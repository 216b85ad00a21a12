/*
 * One page of a fade carousel. It shows or hides itself through Animator triggers, and each
 * completion handler runs its callback once and then clears it.
 */
using UnityEngine;
using System;

[RequireComponent( typeof( CanvasGroup ) ) ]
[RequireComponent( typeof( Animator ) ) ]
public class FadeListElement : MonoBehaviour
{
	public Action OnFadeInComplete = delegate {};
	public Action OnFadeOutComplete = delegate {};

	[SerializeField]
	private Animator mAnimator;

	[SerializeField]
	private CanvasGroup mCanvasGroup;

	public void OnFadeInCompleted()
	{
		if( OnFadeInComplete != null )
        {
            OnFadeInComplete();
            OnFadeInComplete = null;
        }
	}

	public void OnFadeOutCompleted()
	{
		if( OnFadeOutComplete != null )
        {
            OnFadeOutComplete();
            OnFadeOutComplete = null;
        }

		mCanvasGroup.alpha = 0.0f;
        gameObject.SetActive( false );
	}
	
	public void TriggerFadeIn()
	{
		// Alpha is zeroed before activation so the element does not appear at its old alpha before
		// the fade-in trigger takes effect.
		mCanvasGroup.alpha = 0.0f;
		gameObject.SetActive(true);
		mAnimator.SetTrigger( "TriggerFadeIn" );
	}

	public void TriggerFadeOut()
	{
		mAnimator.SetTrigger( "TriggerFadeOut" );
	}
}
