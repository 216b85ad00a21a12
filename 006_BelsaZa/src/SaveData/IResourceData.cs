/*
 * Four integer resource totals: experience, social coins, cash and energy.
 */
namespace SaveData
{

    public interface IResourceData
    {
        int Experience { get; set; }

        int SocialCoins { get; set; }

        int Cash { get; set; }

        int Energy { get; set; }
    }
}
