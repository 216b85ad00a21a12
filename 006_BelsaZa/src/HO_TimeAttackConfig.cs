/*
 * Holds six time limits and six hidden-object counts from Swrve, each picked by a star count
 * clamped to 0..5. Populate builds both lists from Init or SelfInit, and they are null before
 * either runs, so GetTime and GetHoObjectCount need initialization first.
 */
using System.Collections.Generic;
using UnityEngine;

public class HO_TimeAttackConfig : SwrveConfig
{
	#region Variables
		[SerializeField, SwrveResource("HoTime_1")]
		private int mHoTime1;
		[SerializeField, SwrveResource("HoTime_2")]
		private int mHoTime2;
		[SerializeField, SwrveResource("HoTime_3")]
		private int mHoTime3;
		[SerializeField, SwrveResource("HoTime_4")]
		private int mHoTime4;
		[SerializeField, SwrveResource("HoTime_5")]
		private int mHoTime5;
		[SerializeField, SwrveResource("HoTime_6")]
		private int mHoTime6;

		[SerializeField, SwrveResource("HoObjectsCount_1")]
		private int mObjectsCount1;
		[SerializeField, SwrveResource("HoObjectsCount_2")]
		private int mObjectsCount2;
		[SerializeField, SwrveResource("HoObjectsCount_3")]
		private int mObjectsCount3;
		[SerializeField, SwrveResource("HoObjectsCount_4")]
		private int mObjectsCount4;
		[SerializeField, SwrveResource("HoObjectsCount_5")]
		private int mObjectsCount5;
		[SerializeField, SwrveResource("HoObjectsCount_6")]
		private int mObjectsCount6;

		private List<int> Times;
		private List<int> ObjectsCount;
		#endregion

		#region Public Methods
		public override void Init()
		{
			base.Init();
			this.Populate();
		}

		public override void SelfInit()
		{
			base.SelfInit();
			this.Populate();
		}

		private void Populate()
		{
			this.FillTime();
			this.FillObjCount();
		}

		private void FillTime()
		{
			this.Times = new List<int>
			{
				this.mHoTime1,
				this.mHoTime2,
				this.mHoTime3,
				this.mHoTime4,
				this.mHoTime5,
				this.mHoTime6
			};
		}

		private void FillObjCount()
		{
			this.ObjectsCount = new List<int>
			{
				this.mObjectsCount1,
				this.mObjectsCount2,
				this.mObjectsCount3,
				this.mObjectsCount4,
				this.mObjectsCount5,
				this.mObjectsCount6
			};
		}

		public int GetTime(int stars)
		{
			// If this is tournament, time attack must have only one stage to not break tournament rules
			if(NavigationController.IsTournament)
			{
				// Ignores stars and uses the last entry, the sixth configured time.
				return this.Times[this.Times.Count - 1];
			}

			// Out-of-range stars pin to the ends: 7 reads index 5 and -1 reads index 0.
			stars = Mathf.Clamp(stars, 0, 5);
			// An empty list yields a time of 0 instead of an index error.
			return this.Times.Count > 0 ? this.Times[stars] : 0;
		}

		public int GetHoObjectCount(int stars)
		{
			// Uses the same 0..5 clamp as GetTime, without the tournament branch.
			return this.ObjectsCount[Mathf.Clamp(stars, 0, 5)];
		}
	#endregion
}
