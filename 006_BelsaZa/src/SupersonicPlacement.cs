/// <summary>
/// Holds a placement name, a reward name and a reward amount, assigned only in the constructor.
/// ToString joins the three with " : " separators. RewardedVideoAdRewardedEvent receives one but
/// does not read it.
/// </summary>
public class SupersonicPlacement
{
    private string rewardName;
    private int rewardAmount;
    private string placementName;

    public SupersonicPlacement(string pName, string rName, int rAmount)
    {
        placementName = pName;
        rewardName = rName;
        rewardAmount = rAmount;
    }

    public string getRewardName()
    {
        return rewardName;
    }

    public int getRewardAmount()
    {
        return rewardAmount;
    }

    public string getPlacementName()
    {
        return placementName;
    }

    override public string ToString()
    {
        return placementName + " : " + rewardName + " : " + rewardAmount;
    }
}
