// Stand-in for the Chartboost SDK's in-play calls (ChartboostSDK.Chartboost, CBLocation): no ad network answers, so a cache request caches nothing and no location has an ad.
namespace ChartboostSDK
{
	/// <summary>
	/// A named place in the game where an ad may be shown.
	/// </summary>
	public class CBLocation
	{
		private readonly string mName;

		private CBLocation(string name)
		{
			mName = name;
		}

		public static CBLocation locationFromName(string name)
		{
			return new CBLocation(name);
		}

		public override string ToString()
		{
			return mName;
		}
	}

	public class Chartboost
	{
		/// <summary>
		/// Asks the ad network for an in-play ad; none answers, so nothing is cached.
		/// </summary>
		public static void cacheInPlay(CBLocation location)
		{
		}

		public static bool hasInPlay(CBLocation location)
		{
			return false;
		}

		/// <summary>
		/// The cached in-play ad of the location: there is none.
		/// </summary>
		public static CBInPlay getInPlay(CBLocation location)
		{
			return null;
		}
	}
}
