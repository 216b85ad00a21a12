/// <summary>
/// Demo resource hooks: gain notifications and getters for social coin, soft cash and hard cash.
/// </summary>
public interface IResourceDemoController
{
	void SocialCoinBeenGained(float socialCoinAmount);

	void SoftCashBeenGained(float hardCashAmount);

	void HardCashBeenGained(float softCashAmount);

	float GetCurrentSocialCoin();

	float GetSoftCash();

	float GetHardCash();
}
