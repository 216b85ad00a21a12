/*
 * Runs a carousel that shows one FadeListElement at a time and switches by swipe or by a click on
 * either half of the screen. A switch fades the current element out, starts the next one's fade-in
 * from the fade-out callback, then records it as current from the fade-in callback. Between those
 * steps, mAnimInProgress blocks any further move. The index wraps in both directions.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using DarkTonic.MasterAudio;

public class FadeListHandler : MonoBehaviour
{
    [SerializeField]
	private List<FadeListElement> mElements = new List<FadeListElement>();

    [SerializeField]
    private string mElementSwitchSoundName = string.Empty;

	private bool mIsDragging = false;
	private bool mAnimInProgress = false;
	private FadeListElement mCurrentElement;
    private int mIndex = 0;

	private Vector2 mBeginDragPosition = Vector2.zero;
	private float mDragThreshold = 20;

    bool Initialized
	{
		get
		{
			return mElements.Count > 0;
		}
	}

	void Awake ()
	{
        if( Initialized )
        {
            mCurrentElement = mElements[0];
        }
        else
        {
            Debug.LogError( "FadeList not initialized" );
        }

		// Replaces the default of 20 with a tenth of the screen height, for example 108 pixels at
		// a height of 1080.
		mDragThreshold = Screen.height * 0.1f;
	}

	void MovePrevious()
	{
        if( mAnimInProgress || ! Initialized )
            return;

		mIndex--;        

        // Wraps to the last element: with 3 elements, index 0 becomes 2. MoveNext wraps 2 back to
        // 0 by modulo.
        if ( mIndex < 0 )
        {
            mIndex = mElements.Count - 1;
        }

        SwitchToElement( mElements[mIndex] );
	}
	
	void MoveNext()
	{
        if( mAnimInProgress || ! Initialized )
            return;

        mIndex++;
        mIndex = mIndex % mElements.Count;

        SwitchToElement( mElements[mIndex] );
	}

    void SwitchToElement( FadeListElement nextElement )
    {
        // With a single element the index stays 0, so nothing animates and mAnimInProgress stays
        // false.
        if( mCurrentElement == nextElement )
        {
            return;
        }

        mCurrentElement.OnFadeOutComplete = () =>
        {
            nextElement.TriggerFadeIn();
            PlayElementSwitchSound();
        };

        mCurrentElement.TriggerFadeOut();
        mAnimInProgress = true;

        nextElement.OnFadeInComplete = () =>
        {
            mCurrentElement = nextElement;
            mAnimInProgress = false;
        };
    }

    public void PlayElementSwitchSound()
    {
        if( !string.IsNullOrEmpty( mElementSwitchSoundName ) )
        {
            MasterAudio.PlaySoundAndForget( mElementSwitchSoundName );          
        }
    }

	public void BeginDrag( BaseEventData param )
	{
		PointerEventData pointerData = param as PointerEventData;
		mBeginDragPosition = pointerData.pressPosition;
		mIsDragging = true;
	}

	public void EndDrag( BaseEventData param )
	{
		PointerEventData pointerData = param as PointerEventData;
		if( mIsDragging )
		{
			// Distance counts both axes, but direction uses only x. A rightward or purely vertical
			// swipe goes to the previous element, and a leftward one goes to the next.
			if( Vector2.Distance( pointerData.position, mBeginDragPosition ) > mDragThreshold )
			{
				if( pointerData.position.x - mBeginDragPosition.x >= 0)
				{
					MovePrevious();
				}
				else
				{
					MoveNext();
				}
				ResetDrag();
			}
		}
	}

	public void PointerClick( BaseEventData param )
	{
		PointerEventData pointerData = param as PointerEventData;
		RaycastResult raycast = pointerData.pointerPressRaycast;
		// Left of center goes back, while the center and the right go forward. Screen.width / 2 is
		// integer division, so a width of 1081 gives 540.
		if( raycast.screenPosition.x - ( Screen.width / 2 ) < 0 )
		{
			MovePrevious();
		}
		else
		{
			MoveNext();
		}
	}

	void ResetDrag()
	{
		mBeginDragPosition = Vector2.zero;
		mIsDragging = false;
	}

	public void OnPointerExit()
	{
		ResetDrag();
	}
}
