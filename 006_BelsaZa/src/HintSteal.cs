/*
 * Shows a hint arrow at a given point, rotated so that its image slides toward a target point.
 * showHint places and rotates the object, scales it to 1 and starts the display. Update then moves
 * the image toward the target for ANIM_TIME, snaps it back and repeats until arrowDuration has
 * passed, and then hides it by scaling to zero. A nonzero cooldown follows, during which showHint
 * returns without effect.
 */
using UnityEngine;
using System;

public class HintSteal : MonoBehaviour
{
	
	public enum Type
	{
		circle,
		arrow
	}

	public Type type;
	public UnityEngine.UI.Image hintImage;

	
	// atributes
	float arrowDuration;
	float cooldownDuration;
	
	float showTime;
	float cooldownTime;
	
	/// <summary>
	/// Time within the current slide cycle. It resets every ANIM_TIME so the slide repeats, while
	/// showTime keeps running toward arrowDuration.
	/// </summary>
	float showTimeAnim;
	bool isShow;
	bool isCooldown;
	
	Vector3  directionToTarget;
	Vector3 startPosition;
	
	private const float ANIM_TIME = 0.4f;
	private const float SPEED = 80f;
	
	
	[SerializeField]
	private Vector3 mArrowOffset = new Vector3(-20.0f, 0, 0);
	/// <summary>
	/// Setting the offset moves the image at once. The offset is also the rest position that each
	/// showHint restores.
	/// </summary>
	public Vector3 ArrowOffset 
	{
		get { return this.mArrowOffset; }
		set
		{
			this.mArrowOffset = value;
			this.hintImage.transform.localPosition = mArrowOffset;
		}
	}
	
	public bool IsShow
	{
		get {return isShow;}
	}

	void Update ()
	{
		if (isShow) 
		{
			showTime += Time.deltaTime;
			showTimeAnim += Time.deltaTime;
			
			// Each cycle moves the image about SPEED * ANIM_TIME = 32 units along
			// directionToTarget, in the rotated parent's space, and then jumps it back to
			// startPosition.
			if(showTimeAnim<=ANIM_TIME)
			{
				Vector3 hintPos = hintImage.transform.localPosition;
				hintPos+= directionToTarget * Time.deltaTime * SPEED;
				hintImage.transform.localPosition = hintPos;
			}
			else
			{	
				hintImage.transform.localPosition = startPosition;
				showTimeAnim =0;
			}
		
			// Hiding scales the whole object to zero rather than deactivating it, so Update keeps
			// running and can handle the cooldown.
			if (showTime>=arrowDuration)
			{
				showTime = 0;
				showTimeAnim =0;
				isShow = false;
				gameObject.GetComponent<RectTransform>().localScale = new Vector3(0,0,0);
				// A zero cooldown skips the cooldown state, so the next showHint can show at once.
				if (cooldownDuration!=0) isCooldown = true;
			}
		} 
		else if(isCooldown)
		{
			cooldownTime += Time.deltaTime;
			
			if(cooldownTime >= cooldownDuration)
			{
				cooldownTime =0;
				isCooldown=false;
			}
		}
	}
	
	void Start()
	{
		hintImage.transform.localPosition = mArrowOffset;
	}
	
	

	
	public void showHint(Vector3 pos, Vector3 targetPos, float txWith, int precision, 
		float arrowD, float coolDownD, bool reset=false)
	{
		
		// During cooldown every call is ignored, even one with reset set.
		if(isCooldown)
		{
			return;
		}
		
		// An active hint is restarted only when reset is true. Its timers start over, and the
		// durations below replace the old ones.
		if (isShow)
		{
			if(!reset)
			{
				return;
			}
			
			showTime = 0;
			showTimeAnim = 0;
		}
		
		hintImage.transform.localPosition = mArrowOffset;
		
		arrowDuration = arrowD;
		cooldownDuration = coolDownD;
		
		pos.z = 0;
		targetPos.z = 0;
		
		
		// Vector3.Angle gives 0–180 for the target-to-pos direction measured from +x. The angle is
		// negated when pos is below the target, giving a signed angle. Example: pos (0,0) and
		// target (10,-10) give v pointing up-left, which is 135°, and it stays positive.
		Vector3 v = (pos - targetPos).normalized;
		float angle = Vector3.Angle (v, new Vector3(1, 0, 0));
		
		if (pos.y < targetPos.y)
			angle = -angle;
		
		// Snaps the angle to the nearest multiple of precision. With precision 45, 100° becomes
		// 90°.
		angle = Mathf.Round(angle / precision) * precision;
		
		gameObject.transform.position=(pos);
		
		startPosition = hintImage.transform.localPosition;
		// Rotating by the angle points local +x away from the target, so local -x points at it;
		// the image slides along -x.
		directionToTarget = new Vector3(-1, 0 ,0);
		
		Quaternion rotation = Quaternion.Euler( new Vector3(0,0,angle) );
		gameObject.GetComponent<RectTransform>().rotation = rotation;
		gameObject.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
		isShow = true;
		
	}
}
