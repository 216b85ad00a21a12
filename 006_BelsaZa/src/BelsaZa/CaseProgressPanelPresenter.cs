/*
 * Presenter for the case-progress panel. It forwards the view's queries and reward calls to the
 * model, and on connection it prepares the model's gains before initialising the view.
 */
using UnityEngine;

namespace BelsaZa
{
public class CaseProgressPanelPresenter : GUIPresenter
{
	#region Private Properties

	private ICaseProgressPanelView        View                            { get { return mView as ICaseProgressPanelView; } }
	private ICaseProgressPanelModel       Model                           { get { return mModel as ICaseProgressPanelModel; } }

	#endregion

	#region Getters

	public CaseProgressType        ProgressType                    { get { return Model.ProgressType; } }
	public InvestigationMenuController Controller						{ get { return Model.Controller; } }

	#endregion

	#region GUI methods

	public override void OnViewConnected()
	{
		base.OnViewConnected();
		// SetupGain must run before Init, because Init fills the XP text and the progress bar from
		// the gain and progress type that SetupGain sets.
		Model.SetupGain();
		View.Init( Model.IsPanelLocked );
	}

	public float GetCurrentProgression()
	{
		return Model.GetCurrentProgression();
	}

	public float GetNextProgression()
	{
		return Model.GetNextProgression();
	}

	public int GetBaseXpGain()
	{
		return Model.GetBaseXpGain();
	}

	public int GetCashGain()
	{
		return Model.GetCashGain();
	}

	public string GetCurrentCaseName()
	{
		return Model.GetCurrentCaseName();
	}

	public void UpdateProgressType()
	{
		Model.UpdateProgressType();
	}

	public void GiveXpReward()
	{
		Model.GiveXpReward();
	}

	public void GiveCashReward()
	{
		Model.GiveCashReward();
	}

	#endregion
}
}
