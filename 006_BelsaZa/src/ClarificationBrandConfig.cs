/*
 * Exposes one float, IdleFeedbackDelay, read under its SwrveResource key and defaulting to 20.
 */
using UnityEngine;

public class ClarificationBrandConfig : SwrveConfig
{
	[SerializeField]
	[SwrveResource("IdleFeedbackDelay")]
	private float mIdleFeedbackDelay = 20f;

	public float IdleFeedbackDelay
	{
		get { return this.mIdleFeedbackDelay; }
	}
}
