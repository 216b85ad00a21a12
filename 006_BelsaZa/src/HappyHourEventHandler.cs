using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the icon of a happy hour's type, and its modifier: "xN" for multipliers, "-N%" for the
/// others, the same percentage HappyHoursConfig shows in its texts.
/// </summary>
public class HappyHourEventHandler : MonoBehaviour
{
	/// <summary>
	/// One icon per HappyHoursType, in the enum's order.
	/// </summary>
	[SerializeField]
	private GameObject[] mIcons;

	[SerializeField]
	private Text mModifierText;

	public void SetIcon(HappyHoursConfig.HappyHoursType type, float modifier)
	{
		for (int i = 0; i < mIcons.Length; i++)
		{
			if (mIcons[i] != null)
				mIcons[i].SetActive(i == (int)type);
		}

		if (mModifierText != null)
		{
			bool multiplier = type == HappyHoursConfig.HappyHoursType.VIPCoinsMultiplier || type == HappyHoursConfig.HappyHoursType.CashMultiplier;
			mModifierText.text = multiplier ? "x" + modifier : "-" + Mathf.FloorToInt(100 - modifier * 100) + "%";
		}
	}
}
