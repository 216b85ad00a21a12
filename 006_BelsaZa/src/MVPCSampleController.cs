/*
 * Demo controller that opens three GUI views, resources, sections and container, each with a model
 * built around this object, and answers their queries from fixed preset values. When content is
 * bought, it animates a marker from the sending UI element to the matching resource slot and
 * grants the amount to the resource model once the animation completes.
 */
using System.Collections.Generic;
using BelsaZa;
using Taldavex.Promise;
using UnityEngine;

public class MVPCSampleController : MonoBehaviour, IContainerDemoController, IMVPCSampleController, IResourceDemoController, ISectionDemoController
{
	

	/// <summary>
	/// Fixed demo numbers; nothing in this class writes them, so the getters keep returning these
	/// starting values.
	/// </summary>
	class PresetData
	{
		public float SocialCoin;
		public int SoftCash;
		public int HardCash;

		public List<string> ButtonNames;

		public PresetData()
		{
			SocialCoin = 10.5f;
			SoftCash = 400;
			HardCash = 100;

			ButtonNames = new List<string>()
			{
				{ "Scenes" },
				{ "Market" },
				{ "Option" },
				{ "Quit" },
			};
		}
	}

	PresetData mDemoData = new PresetData();

	MVPC_IResourcesDemoModel mResourceModel;
	MVPC_ISectionDemoModel mSectionModel;
	MVPC_IContainerDemoModel mContentModel;

	MVPC_ResourcesDemoView mResourceView;

	#region UnityAroundMethods

	// Initializes Component
	void Start ()
	{
		mResourceModel = new MVPC_ResourcesDemoModel(this);
		// The resources view is stored only once ShowUI's promise resolves; ContentBeenPurchased
		// reads it to find target positions.
		PromiseExtensions.Done(BelsaZa.GUIManager.ShowUI<MVPC_ResourcesDemoView>(mResourceModel, () => { }).Then(view => mResourceView = view));

		mSectionModel = new MVPC_SectionDemoModel(this);
		PromiseExtensions.Done(BelsaZa.GUIManager.ShowUI<MVPC_SectionDemoView>(mSectionModel, () => { }));

		mContentModel = new MVPC_ContainerDemoModel(this);
		PromiseExtensions.Done(BelsaZa.GUIManager.ShowUI<MVPC_ContainerDemoView>(mContentModel, () => { }));
	}

	void UpdatePlayerResource(ResourceType resourceType, int amount)
	{
		mResourceModel.GrantPlayerResources(resourceType, amount);
	}
	#endregion

	#region ISocialSpinDemoController

	public void SocialCoinBeenGained(float socialCoinAmount)
	{
	}

	public void SoftCashBeenGained(float hardCashAmount)
	{
	}

	public void HardCashBeenGained(float softCashAmount)
	{
	}

	#endregion

	#region ISocialResourceController

	public float GetCurrentSocialCoin()
	{
		return mDemoData.SocialCoin;
	}

	public float GetSoftCash()
	{
		return mDemoData.SoftCash;
	}

	public float GetHardCash()
	{
		return mDemoData.HardCash;
	}

	#endregion

	#region ISectionDemoModel
	public void SectionLoaded()
	{
	}

	/// <summary>
	/// Builds a new list on every call, so a caller may modify it.
	/// </summary>
	public List<string> GetSectionNames()
	{
		var names = new List<string>();
		names.Add("Scenes");
		names.Add("Market");
		names.Add("Option");
		names.Add("Quit");
		return names;
	}

	#endregion

	#region IUseResource

	/// <summary>
	/// Returns without effect when no UI event is current, because the animation starts from that
	/// event's sender.
	/// </summary>
	public void ContentBeenPurchased(int amount, ResourceType resourceType)
	{
		var currentEvent = UIEventManager.CurrentEvent;
		if (currentEvent == null)
		{
			return;
		}

		var endPosition = mResourceView.GetResourcePosition(resourceType);
		SmoothTranslationAnimation.CreateAnimation(currentEvent.Sender.transform.position, endPosition, () =>
		{
			UpdatePlayerResource(resourceType, amount);
		}, Color.blue);
	}

	#endregion

}
