/*
 * Runs recurring limited-time offers, each item giving a type, a multiplier, a repeat cycle in
 * days, a time of day and a duration in hours. Init parses every item's initial date string, then
 * InitTimeline places each item on a matching day within a seven-day window, records whether any
 * item is live now and raises the static update event. GetCurrentHappyHours picks the first live
 * item in list order, and ApplyResourceModifier and GetHappyHourText read that item to scale
 * amounts or build offer text. ScheduleHappyHourNotifications separately queues one local
 * notification per item for its next cycle day.
 */
#region NameSpaces Importation:
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
#endregion

/// <summary>
/// Recurring limited-time offers.
/// Availible Offers:
/// - Cash Multplier
/// - Cheaper Tournaments
/// - Cheaper Boosters
/// - More VIP Coins
/// - Faster Energy Refill
/// - Less Energy Used
/// </summary>
[SwrveClass("HappyHoursConfig")]
public sealed class HappyHoursConfig : SwrveConfig
{
	#region Enums:
	/// <summary>
	/// Item mType ints map onto these values in order, 0 being None; Count follows the last real
	/// type.
	/// </summary>
	public enum HappyHoursType : int 
	{
		None = 0,
		RegainEnergyFaster,
		TournamentCostReduced,
		BoosterCostReduced,
		UseLessEnergy,
		VIPCoinsMultiplier,
		CashMultiplier,

		Count
	};
	#endregion

	#region Constants:
	private const string HappyHourLabel		= "HAPPY_HOUR_LIMITED_TIME";
	private const string FasterEnergyRefill	= "HAPPY_HOUR_FASTER_ENERGY";
	private const string UseLessEnergy		= "HAPPY_HOUR_LESS_ENERGY";
	private const string GainMoreVipCoins	= "HAPPY_HOUR_VIPCOINS_X2";
	private const string GainMoreCash		= "HAPPY_HOUR_CASH_X2";
	private const string CheaperTournament	= "HAPPY_HOUR_TOURNAMENT_COST";
	private const string CheaperBoosters	= "HAPPY_HOUR_BOOSTER_COST";
	private const string NotificationId		= "HAPPY_HOUR_NOTIF_{0}";
	private const string Coins				= "Coins";
	/// <summary>
	/// Turns fractional modifiers into whole percentages in GetHappyHourText.
	/// </summary>
	private const int Hundred				= 100;
	#endregion

	#region Class Members:
	/// <summary>
	/// Snapshot set by InitTimeline; it is not rechecked against the clock until InitTimeline runs
	/// again through Init or ReloadHappyHoursItems.
	/// </summary>
	private bool mHappyHourActive = false;
	#endregion

	#region Serializable Member:
	[SerializeField]
	private List<HappyHoursConfig.HappyHoursItem> mItemData = new List<HappyHoursConfig.HappyHoursItem>();
	#endregion

	#region Properties:
	/// <summary>
	/// Is there an activated Happy Hour?
	/// </summary>
	public bool IsHappyHourActive
	{
		// Also requires FTUE2 to be finished, so before that every modifier is ignored.
		get { return FTUEUtils.IsFtue2Completed && mHappyHourActive; }
	}

	/// <summary>
	/// How long is the current Happy Hour active for?
	/// </summary>
	public TimeSpan TimeLeft
	{
		get
		{
			// With no live item this reads the placeholder item, whose end date is
			// DateTime.MinValue, giving a negative span.
			return GetCurrentHappyHours().TimeLeft; 
		}
	}
	#endregion

	#region Delegates:
	/// <summary>
	/// Starts with an empty delegate so raising it in Init never meets a null event.
	/// </summary>
	private static event Action OnConfigUpdate = delegate() {};

	public static bool PopupShown = false;
	#endregion

	#region Methods:
	#region Initialization:
	public override void Init()
	{
		base.Init();

		// Init dates is done via internal logic based on configuration dates.
		foreach (var eventType in mItemData)
		{
			// Parsing must come first, because InitTimeline's day matching and start times read
			// mInitialDate.
			eventType.InitInitialTime();
		}

		InitTimeline();
		OnConfigUpdate();
	}

	public void ReloadHappyHoursItems()
	{
		InitTimeline();
	}

	private void InitTimeline()
	{
		// Start from 3 days ago
		DateTime currentDate = TaldavexSingleton.CurrentTime.AddDays(-3);
		// Truncating to midnight keeps the day differences in IsActiveOnThatDay whole numbers.
		currentDate = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, 0, 0, 0);
		// Simulate 7 days
		for (int i = 0; i < 7; i++)
		{
			foreach (HappyHoursItem e in mItemData)
			{
				// An item already live keeps its window; otherwise each later matching day
				// overwrites the previous one, so with a cycle of 2 the last match in the window
				// wins unless an earlier one covers the current time.
				if(e.IsActiveOnThatDay(currentDate) && !e.IsAvailable)
				{
					e.InitDateTime(currentDate);
				}
			}

			// Check for next day
			currentDate = currentDate.AddDays(1);
		}

		HappyHoursConfig eventConfig = SwrveConfig.Get<HappyHoursConfig>();
		// Any live item with a type other than None turns the flag on.
		mHappyHourActive = !(eventConfig.GetCurrentHappyHours().Type == HappyHoursConfig.HappyHoursType.None);
	}
	#endregion

	/// <summary>
	/// Gets the current Event's type.
	/// </summary>
	public HappyHoursConfig.HappyHoursItem GetCurrentHappyHours()
	{
		for(int i = 0; i < mItemData.Count; i++)
		{
			// List order decides which item wins when two are live at once; None items are
			// skipped.
			if(mItemData[i].IsAvailable && mItemData[i].Type != HappyHoursType.None)
			{
				return mItemData[i];
			}
		}

		// Placeholder with type None and a zero modifier, returned instead of null.
		return new HappyHoursConfig.HappyHoursItem();
	}

	#region Auxiliary Methods: 
	/// <summary>
	/// Schedules the future notifications.
	/// </summary>
	public void ScheduleHappyHourNotifications()
	{
		for(int i = 0; i < mItemData.Count; i++)
		{
			// The id is built from the type name in upper case, so two items of the same type
			// share one id and the later stop call cancels the earlier item's notification.
			SystemNotification.StopNotificationById(string.Format(NotificationId, mItemData[i].Type.ToString()).ToUpper());
			
			string text = LocalizationManager.GetLocal(HappyHourLabel) + ": " + GetHappyHourText(mItemData[i]);

			// Calculate the amount of seconds before this can be notified
			double seconds = ((mItemData[i].GetNextAvailableDate() - System.DateTime.Now)).TotalSeconds;

			// Dates already reached are not scheduled.
			if(seconds <= 0.0f) 
			{
				continue;
			}

			// Add offline notifications
			SystemNotification.Notification notification = new SystemNotification.Notification(seconds, text, false, string.Format(NotificationId, mItemData[i].Type.ToString()).ToUpper(), false, NotificationType.HappyHour, true);
			SystemNotification.ScheduleSingleNotification(notification);
		}
	}

	/// <summary>
	/// Gets the current Happy Hour type description.
	/// </summary>
	/// <returns>The Happy Hour's description.</returns>
	public string GetHappyHourText(HappyHoursConfig.HappyHoursItem eventType = null)
	{
		// Null means describe whichever item is live now.
		eventType = eventType == null ? GetCurrentHappyHours() : eventType;

		switch (eventType.Type)
		{
			case HappyHoursType.BoosterCostReduced:
				// Cost reductions are shown as the percentage saved: a modifier of 0.75 gives 100
				// - 75 = 25.
				return string.Format(LocalizationManager.GetLocal(CheaperBoosters), Mathf.FloorToInt(Hundred - eventType.Modifier * Hundred));
			case HappyHoursType.TournamentCostReduced:
				return string.Format(LocalizationManager.GetLocal(CheaperTournament), Mathf.FloorToInt(Hundred - eventType.Modifier * Hundred));
			case HappyHoursType.VIPCoinsMultiplier:
				// Multipliers are shown as the raw modifier, such as 2.
				return string.Format(LocalizationManager.GetLocal(GainMoreVipCoins), eventType.Modifier);
			case HappyHoursType.CashMultiplier:
				return string.Format(LocalizationManager.GetLocal(GainMoreCash), eventType.Modifier);
			case HappyHoursType.UseLessEnergy:
				return string.Format(LocalizationManager.GetLocal(UseLessEnergy), Mathf.FloorToInt(Hundred - eventType.Modifier * Hundred));
			case HappyHoursType.RegainEnergyFaster:
				return string.Format(LocalizationManager.GetLocal(FasterEnergyRefill), Mathf.FloorToInt(Hundred - eventType.Modifier * Hundred));
			default:
				// None and unknown types have no text.
				return string.Empty;
		}
	}
	#endregion

	/// <summary>
	/// Applies the resource modifier to a given amount.
	/// </summary>
	/// <returns>The modified resource amount.</returns>
	/// <param name="amount">The amount in need of a modifier application.</param>
	/// <param name="resourceName">The resource name.</param>
	/// <param name="isPlayCost">Whether it is costs energy or not.</param>
	public int ApplyResourceModifier(int amount, string resourceName, bool isPlayCost = false, bool isBoosterCost = false)
	{
		// Without an active happy hour every amount passes through unchanged.
		if(!IsHappyHourActive)
		{
			return amount;
		}

		HappyHoursConfig eventConfig = SwrveConfig.Get<HappyHoursConfig>();
		// Each clause below pairs one type with a resource and a cost kind, and && binds tighter
		// than ||, so any single matching clause applies the multiplier. Coins match by
		// case-insensitive substring, the booster, tournament and energy clauses compare names
		// exactly, and the cash multiplier compares case-insensitively.
		HappyHoursConfig.HappyHoursItem happyHour = eventConfig.GetCurrentHappyHours();

		// VipCoins apply
		if(resourceName.ToLower().Contains(Coins.ToLower()) && happyHour.Type == HappyHoursConfig.HappyHoursType.VIPCoinsMultiplier && !isPlayCost && !isBoosterCost ||
		   // BoosterCost apply
		   resourceName == ResourceType.Cash.ToString() && happyHour.Type == HappyHoursConfig.HappyHoursType.BoosterCostReduced && isBoosterCost ||
		   // Cash apply
		   resourceName.ToLower() == ResourceType.Cash.ToString().ToLower() && happyHour.Type == HappyHoursConfig.HappyHoursType.CashMultiplier && !isPlayCost && !isBoosterCost ||
		   // TourneyCost apply
		   resourceName == ResourceType.Cash.ToString() && happyHour.Type == HappyHoursConfig.HappyHoursType.TournamentCostReduced && isPlayCost ||
		   // UseLessEnergy apply
		   resourceName == ResourceType.Energy.ToString() && happyHour.Type == HappyHoursConfig.HappyHoursType.UseLessEnergy && isPlayCost ||
		   // Faster recharging
		   resourceName == ResourceType.Energy.ToString() && happyHour.Type == HappyHoursConfig.HappyHoursType.RegainEnergyFaster && !isPlayCost && !isBoosterCost)
		{
			// Mathf.Round sends halves to the even neighbour: a play cost of 30 energy under a 0.5
			// UseLessEnergy modifier becomes 15, and 5 becomes 2.5 and then 2.
			return (int) (Mathf.Round(amount * (happyHour.Modifier)));
		}

		return amount;
	}

	/// <summary>
	/// Applies the resource modifier.
	/// </summary>
	/// <returns>The resource modifier.</returns>
	/// <param name="amount">Amount.</param>
	/// <param name="resource">Resource.</param>
	/// <param name="isPlayCost">If set to <c>true</c> is play cost.</param>
	public int ApplyResourceModifier(int amount, ResourceType resource, bool isPlayCost = false,bool isBoosterCost = false)
	{
		// Passes the enum name, so matching follows the string overload.
		return ApplyResourceModifier(amount, resource.ToString(), isPlayCost, isBoosterCost);
	}
	#endregion

	#region Overrides:
	public override object GetInstance(string uid)
	{
		foreach(HappyHoursItem data in this.mItemData)
		{
			if(data.mUID == uid)
			{
				return data;
			}
		}

		// Appends a default item; its mUID is not assigned here.
		HappyHoursItem newData = new HappyHoursItem();
		this.mItemData.Add(newData);
		return newData;
	}
	
	public override List<object> GetAllInstance()
	{
		// The returned list is new, but the items in it are the same objects as in mItemData.
		return mItemData.ConvertAll(o => (object) o);
	}
	#endregion

	#region Class HappyHourItem:
	[Serializable]
	public class HappyHoursItem : SwrveClassItem
	{
		#region Serializable Members:
		/// <summary>
		/// Cast to HappyHoursType by the Type property; values outside the enum fall to the default
		/// branch in GetHappyHourText.
		/// </summary>
		[SerializeField, SwrveResource("Type")]
		private int mType;

		/// <summary>
		/// Every matched amount is multiplied by this value; GetHappyHourText shows cost types as
		/// 100 minus this value times 100.
		/// </summary>
		[SerializeField, SwrveResource("Modifier")]
		private float mModifier;

		/// <summary>
		/// Days between occurrences, used as the modulus in IsActiveOnThatDay and
		/// GetNextAvailableDate.
		/// </summary>
		[SerializeField, SwrveResource("Cycle")]
		private int mCycle = 28;

		/// <summary>
		/// Parsed by InitInitialTime as day, month, year, hour, minute and second joined by dashes.
		/// </summary>
		[SerializeField, SwrveResource("InitialDateStr")]
		private string mInitialDateStr = "31-08-2015-18-00-00";

		[SerializeField]
		private DateTime mInitialDate = DateTime.MinValue;

		[SerializeField]
		private DateTime mStartDate;

		[SerializeField, SwrveResource("DurationInHours")]
		private int mDurationInHours = 10;
		#endregion

		#region Properties:
		public HappyHoursConfig.HappyHoursType Type
		{
			get
			{
				return (HappyHoursConfig.HappyHoursType) this.mType;
			}
		}

		public float Modifier
		{
			get
			{
				return this.mModifier;
			}
		}

		public DateTime InitialDate
		{
			get
			{
				return this.mInitialDate;
			}
		}

		public DateTime StartDate
		{
			get
			{
				return this.mStartDate;
			}

			set
			{
				this.mStartDate = value;
			}
		}

		private DateTime mEndDate;
		public DateTime EndDate
		{
			get
			{
				return this.mEndDate;
			}
		}

		public bool IsAvailable
		{
			get
			{
				DateTime current = TaldavexSingleton.CurrentTime;

				// The window is half-open: live from the start instant up to but not including the
				// end.
				return this.mStartDate <= current && this.mEndDate > current;
			}
		}
		#endregion

		#region Public Methods:
		public void InitDateTime(DateTime start)
		{
			// Only the time of day comes from mInitialDate; a matching day with an initial time of
			// 18:00 and a duration of 10 hours runs from 18:00 to 04:00 the next day.
			this.mStartDate = new DateTime(start.Year, start.Month, start.Day, this.mInitialDate.Hour, this.mInitialDate.Minute, this.mInitialDate.Second);
			this.mEndDate = this.mStartDate;
			this.mEndDate = this.mEndDate.AddHours(this.mDurationInHours);
		}

		public void InitInitialTime()
		{
			// Kind is set to Utc because SwrveTimeHelper will convert to current time zone if not set to Utc
			string[] split = this.mInitialDateStr.Split(new char[]{'-'});
			// Fewer than six parts or a non-numeric part makes this throw.
			mInitialDate = new DateTime(int.Parse(split[2]), int.Parse(split[1]), int.Parse(split[0]), 
			                            int.Parse(split[3]), int.Parse(split[4]), int.Parse(split[5]), DateTimeKind.Utc);
		}

		public TimeSpan TimeLeft
		{
			get
			{
				return (this.mEndDate - TaldavexSingleton.CurrentTime);
			}
		}

		public bool IsActiveOnThatDay(DateTime start)
		{
			DateTime initialReferenceDate = new DateTime(mInitialDate.Year, mInitialDate.Month, mInitialDate.Day, 0, 0, 0);
			// Days before the initial date also match when the gap is a whole number of cycles,
			// since a negative multiple gives a zero remainder; with a cycle of 28, days 0, 28 and
			// -28 from it all match.
			return ((start - initialReferenceDate).TotalDays % this.mCycle == 0);
		}

		public DateTime GetNextAvailableDate()
		{
			DateTime now = TaldavexSingleton.CurrentTime;
			now = new System.DateTime(now.Year, now.Month, now.Day);

			DateTime dateTime = new System.DateTime(this.mInitialDate.Year, this.mInitialDate.Month, this.mInitialDate.Day, 0,0,0);
			int currentDay = (int)(now - dateTime).TotalDays;
			// A cycle day gives dayMath 0, so the result is a full cycle ahead rather than today;
			// 30 days after the initial date with a cycle of 28 adds 26 days.
			int dayMath = currentDay % this.mCycle;

			now = now.AddDays(this.mCycle - dayMath);
			// Only the hour is added, so the minutes and seconds of the initial time are dropped.
			now = now.AddHours(this.InitialDate.Hour);
			return now;
		}
		#endregion
	}
	#endregion
}
