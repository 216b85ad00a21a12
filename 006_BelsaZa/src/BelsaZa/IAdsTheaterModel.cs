/*
 * Ads theater model: it reports whether ads can be shown and launches them, and it takes activate
 * and deactivate callbacks through the Assign methods.
 */
using System;

namespace BelsaZa
{
	public interface IAdsTheaterModel : IGUIModel
	{
		bool EnableLeft();

		void AssignActivateTheater(Action action);

		void AssignDeactivateTheater(Action action);

		void LaunchAd();

		void UpdateStatus();

		bool CanShowAds();
	}
}
