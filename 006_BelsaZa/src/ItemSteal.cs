/*
 * A clickable item in the StealInfo minigame: clicks and drags are passed to the owning
 * StealInfoMinigame while allowClick holds. fadeOut shrinks removable items along a given curve,
 * and when the shrink ends it lets mg accept item clicks again. ShowAtPosition makes an item
 * appear at a point, growing from zero scale after a short delay.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using System.Collections;

public class ItemSteal : MonoBehaviour , IEventSystemHandler, IDragHandler, IPointerClickHandler
{
	
	public enum Type
	{
		falseItem,
		staticFalseItem,
		trueItem,
		answer
	}
	
	
	public Type type;
	private const float speed = 6; 
	
	
	public UIFX.UISpriteOutline highlights;
	
	bool isAnim;
	bool showAnswer;
	
	float animTime;
	
	[HideInInspector]
	public Minigames.StealInfo.StealInfoMinigame mg;
	
	AnimationCurve curve;
	
	/// <summary>
	/// Cleared by fadeOut so that a fading item sends no more clicks.
	/// </summary>
	bool allowClick=true;
	
	void Update ()
	{
		if (isAnim) 
		{
			float scl = curve.Evaluate(animTime);
			
			gameObject.GetComponent<RectTransform>().localScale = new Vector3(scl,scl,scl);
			animTime += Time.deltaTime;
			// The animation ends only when the curve value drops below 0.001, so the curve must
			// reach about zero or the item keeps animating.
			if (scl<0.001f)
			{
				isAnim = false;
				animTime =0;
				mg.CanClickItem = true;
			}
		}
		if(showAnswer)
		{
			// Grows by speed per second and is clamped at 1; from zero scale this takes 1/6 s.
			float scl = gameObject.GetComponent<RectTransform>().localScale.x +(Time.deltaTime*speed);
			
			if(scl >= 1)
			{
				showAnswer =false;
				scl = 1;
				mg.CanClickItem = true;
			}
			
			gameObject.GetComponent<RectTransform>().localScale= new Vector3(scl,scl,scl);
		}
	}
	
	public void setHighlights()
	{
		highlights.enabled = true;
		highlights.m_Iterations = 8;
		highlights.m_Radius = 3;
	}
	
	
	public void fadeOut(AnimationCurve c)
	{
		// staticFalseItem and answer never fade. A static false item only lets the minigame accept
		// clicks again, and an answer changes nothing.
		if(type != Type.staticFalseItem && type != Type.answer)
		{
			allowClick =false;
			isAnim =true;
			curve = c;
			
			
			
			setHighlights();
			
			// Moves the item last among its siblings so it draws above them while shrinking.
			transform.SetAsLastSibling();
		}
		else
		{
			if(type == Type.staticFalseItem)
			mg.CanClickItem = true;
		}
	}
	
	#region IPointerClickHandler implementation
	
	public void OnPointerClick(PointerEventData eventData)
	{ 
		ProcessItemClick();
	}
	
	#endregion
	
	#region IDragHandler implementation
	
	/// <summary>
	/// A drag also counts as a click and fires on every drag event, so one drag can send repeated
	/// calls; only allowClick filters them here.
	/// </summary>
	public void OnDrag(PointerEventData data) 
	{         
		ProcessItemClick();
	}
	
	#endregion
	
	void ProcessItemClick()
	{
		if(allowClick)
		mg.ProcessItemClick(this);
	}
	
	public void ShowAtPosition(Vector3 pos)
	{
		transform.position = new Vector3(pos.x, pos.y, transform.position.z);
		// The item starts at zero scale. The coroutine waits 0.4 s before Update begins growing
		// it.
		transform.localScale = Vector3.zero;
		setHighlights();
		
		StartCoroutine(setShowAnswer(0.4f));
		
	}
	
	IEnumerator setShowAnswer(float time)
	{
		yield return new WaitForSeconds(time);
		
		showAnswer = true;
		
		yield return null; 
	}
	
	
	
}
