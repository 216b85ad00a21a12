/*
 * Investigation menu controller that adds resource translation and to-do duties to task starting,
 * task auto-completion, consumable purchases, lacking-resource popups, spend animations and lists
 * of names. Several of its operations take an Action callback.
 */
using System;
using System.Collections.Generic;

public interface IInvestigationMenuController : IResourceTranslationController, ITodoController
{
	/// <summary>
	/// forceFree defaults to false when the caller omits it.
	/// </summary>
	void StartTasks(IList<TaskData> tasks, Action onSuccess, bool forceFree = false);

	int StarsToGet();

	void AutoCompleteTask(ToDoElement element);

	void BuyConsumable(EconomyConfig.EnergyPack pack, Action callbackOnComplete);

	void OpenLackingResourcePopup(ResourceType resourceType, Action callbackOnclosePopup);

	/// <summary>
	/// direction defaults to false when the caller omits it.
	/// </summary>
	void PlaySpendResourcesAnim(ResourceType resourceType, int energyGain, Action onAnimEnded, bool direction = false);

	List<string> GetHoNames();

	List<string> GetLKHoNames();

	void LoadWorldmapAfterNextCase();

	void TutorialSocialCoinsTransaction(int quantity, Action onAnimComplete);

	void PlayAnimForLKAvailability();

	void PayTimeWallWithStar(Action callback);
}
