/*
 * Shows a hover hint over a button on non-mobile platforms and, once at start, decides whether the
 * button's pulse effect is switched on. The hint object is hidden in Start and afterwards follows
 * the pointer entering and leaving.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonHint : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
	public Button HintButton;

	public GameObject Hint;

	[SerializeField]
	private ButtonPulse mButtonPulse;
	
	void Start()
	{
		var user = TaldavexSingleton.Context.CurrentUser.Get();
		var config = SwrveConfig.Get<HoLaunchConfig>();
		var metricsData = user.GetMetricsData();

		// The pulse is turned on only if all three checks pass. For example, with HoToPulseBooster
		// 5 and HoPlayedAtLastBooster 10, NumberOfHOPlayed must be at least 15.
		if (user.TotalPlayedDays.Get() >= config.DaysToPulseBooster
			&& (metricsData.HoPlayedAtLastBooster.Get() + config.HoToPulseBooster) <= metricsData.NumberOfHOPlayed.Get()
			&& FTUEUtils.FTUEData.StrategicBoosterLearned.Get())
		{
			mButtonPulse.enabled = true;
		}

		HideHint();
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		// On mobile platforms pointer enter does not show the hint.
		if (!Application.isMobilePlatform)
		{
			ShowHint();
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		if (!Application.isMobilePlatform)
		{
			HideHint();
		}
	}

	public void ShowHint()
	{
		Hint.SetActive(true);
	}
	
	public void HideHint()
	{
		Hint.SetActive(false);
	}
}
