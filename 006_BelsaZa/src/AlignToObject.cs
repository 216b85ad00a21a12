/*
 * Moves this object along x to sit beside a master RectTransform: at the master's local x plus an
 * offset, or past the master's width as well when AlignLeft is false. On enable the move waits for
 * the end of a frame, so layout has sized the master first; y is kept and z becomes 0.
 */
using UnityEngine;
using System.Collections;

public class AlignToObject : MonoBehaviour 
{
	// ============================================================================================================

	[SerializeField]
	private RectTransform mMaster;

	[SerializeField]
	private float mOffset;

	[SerializeField]
	private bool AlignLeft;

	// ============================================================================================================
	// PUBLIC INTERFACE.


	public void Align(bool delayed = false)
	{
		if(mMaster == null)
		{
			return;
		}

		if (delayed)
		{
			StartCoroutine(DelayedFit());
		}
		else
		{
			Vector3 posP0 = mMaster.transform.localPosition;
			Vector3 pos;

			if(AlignLeft)
			{
				pos = new Vector3(posP0.x + mOffset, transform.localPosition.y);
			}
			else
			{
				// With a master at x 100, width 50 and offset 10, this object goes to x 160; with
				// AlignLeft it would go to 110.
				pos = new Vector3(posP0.x + mMaster.rect.width + mOffset, transform.localPosition.y);
			}

			transform.localPosition = pos;
		}
	}


	// ============================================================================================================
	// PRIVATE METHODS.

	IEnumerator DelayedFit()
	{
		// Need to wait a frame for the Layout Group to do its job.
		yield return new WaitForEndOfFrame();
		yield return new WaitForSeconds(0);

		Align();
	}


	// ============================================================================================================
	// Monobehaviour interface.

	public void OnEnable()
	{
		Align(true);
	}

}
