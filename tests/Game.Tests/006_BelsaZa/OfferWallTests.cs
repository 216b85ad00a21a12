using System;
using BelsaZa;
using UnityEngine;
using Xunit;

namespace Game.Tests.Part006
{
	/// <summary>
	/// The offer wall from its market card, with Supersonic having no offer wall to show and no
	/// credits to give.
	/// </summary>
	[Collection("Engine")]
	public class OfferWallTests
	{
		public OfferWallTests()
		{
			TestEngine.Reset("OfferWallTests");
		}

		[Fact]
		public void UnavailableWallIsNotShownAndGrantsNoCredits()
		{
			new GameObject("TaldavexSingleton").AddComponent<TaldavexSingleton>();
			new GameObject("SupersonicWrapper").AddComponent<SupersonicWrapper>();
			EngineHost.Step();
			var user = TaldavexSingleton.Context.CurrentUser.Get();
			int energy = user.Energy.Get();
			int cash = user.Cash.Get();

			// Asking starts the wall on the wrapper; the SDK answers that it failed to start.
			Assert.False(OfferwallManager.IsOfferWallAvailable);

			// The market's card, closing into the market's own close handler (credits fetch).
			var market = new MarketPopUpModel(ResourceType.Cash);
			var onClosed = (Action)Delegate.CreateDelegate(typeof(Action), market, "OnOfferwallClosed");
			var card = new MarketItemCardOfferWallModel(onClosed);
			card.TriggerItemBought();
			EngineHost.RunFrames(3);
			Assert.Equal(energy, user.GetMetricsData().EnergyBeforeOpeningOfferwall.Get());

			// Closing the market closes the card, which asks for the credits: the ask fails.
			card.Dispose();
			EngineHost.RunFrames(3);

			Assert.Equal(0, user.GetMetricsData().TotalOfferwallEnergyReceived.Get());
			Assert.Equal(energy, user.Energy.Get());
			Assert.Equal(cash, user.Cash.Get());
		}
	}
}
