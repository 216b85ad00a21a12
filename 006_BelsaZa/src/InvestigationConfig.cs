/*
 * Exposes Swrve-tunable investigation timings and two switches; the switches are stored as ints
 * limited to 0..1 and read as bools.
 */
#region NameSpaces Importation:
using System;
using UnityEngine;
using Random = UnityEngine.Random;
#endregion

public class InvestigationConfig  : SwrveConfig
{
	#region Serializable Members:
	/// <summary>
	/// Only exactly 1 counts as true; the default 0 leaves it off.
	/// </summary>
	[SerializeField, SwrveResource("AutoStartTimeWall"), CoreEngine.ToolTip(new string[] { "0 = false, 1 = true" }), Range(0, 1)]
	private int mAutoStartTimeWall = 0;

	/// <summary>
	/// Timing values stay 0 until config supplies them.
	/// </summary>
	[SerializeField, SwrveResource("TimeBeforeInactivity")]
	private float mTimeBeforeInactivity = 0.0f;

	[SerializeField, SwrveResource("InactivityFlashInterval")]
	private float mInactivityFlashInterval = 0.0f;

	[SerializeField, SwrveResource("TimeBeforeNextStepFeedback")]
	private float mTimeBeforeNextStepFeedback = 0.0f;

	[SerializeField, SwrveResource("TimeAttackNextStepMultiplicator")]
	private float mTimeAttackNextStepMultiplicator;

	/// <summary>
	/// Defaults to 1, so the dialog is shown unless config sets 0.
	/// </summary>
	[SerializeField, SwrveResource("ShowDialogBeforeHoLaunch"), CoreEngine.ToolTip(new string[] { "0 = false, 1 = true" }), Range(0, 1)]
	private int mShowDialogBeforeHoLaunch = 1;

	#endregion

	#region Properties:
	public float TimeBeforeInactivity
	{
		get { return this.mTimeBeforeInactivity; }
	}

	public float InactivityFlashInterval
	{
		get { return this.mInactivityFlashInterval; }
	}

	public float TimeBegoreNextStepFeedback
	{
		get { return this.mTimeBeforeNextStepFeedback; }
	}

	public float TimeAttackNextStepMultiplicator
	{
		get { return this.mTimeAttackNextStepMultiplicator; }
	}

	public bool AutoStartTimeWall
	{
		 get { return this.mAutoStartTimeWall == 1;}
	}

	public bool ShowDialogBeforeHoLaunch
	{
		 get { return this.mShowDialogBeforeHoLaunch == 1;}
	}
	#endregion
}
