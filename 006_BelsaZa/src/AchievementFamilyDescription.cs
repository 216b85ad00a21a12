/// <summary>
/// Plain data record for one achievement family: three step IDs, a shared reward type, and a reward
/// amount and tier for each step.
/// </summary>
public class AchievementFamilyDescription
{
	public string familyID;
	public string firstStepID;
	public string secondStepID;
	public string thirdStepID;

	public int rewardType;
	public int firstStepRewardAmount;
	public int secondStepRewardAmount;
	public int thirdStepRewardAmount;

	public int firstStepTier;
	public int secondStepTier;
	public int thirdStepTier;
}
