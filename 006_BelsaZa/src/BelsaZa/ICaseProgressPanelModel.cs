/*
 * Case progress panel model exposing the investigation menu controller, the lock state and the
 * CaseProgressType, current and next progression as floats, XP and cash gains as ints, and methods
 * that set up gains and grant the XP and cash rewards.
 */
namespace BelsaZa
{
	public interface ICaseProgressPanelModel : IGUIModel
	{
		InvestigationMenuController Controller
		{
			get;
		}

		bool IsPanelLocked
		{
			get;
		}

		CaseProgressType ProgressType
		{
			get;
		}

		float GetCurrentProgression();

		float GetNextProgression();

		int GetBaseXpGain();

		int GetCashGain();

		void SetupGain();

		string GetCurrentCaseName();

		void UpdateProgressType();

		void GiveXpReward();

		void GiveCashReward();
	}
}
