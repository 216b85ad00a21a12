/*
 * Turns flat Swrve-tunable ints into seven-entry tables: two sets of score bounds, one used after
 * FTUE2 is completed and one before, plus a swap count and a size per bracket. Init and SelfInit
 * both call Populate, which rebuilds every table from the current fields, so the getters reflect
 * config only after one of them runs. GetSize and GetSwap share GetIndex, which maps a score to a
 * bracket position, then read their own list at that position and fall back to 4 when the position
 * is past the list's end.
 */
using System.Collections.Generic;
using UnityEngine;

public class HO_SwapConfig : SwrveConfig 
{
	#region Variables
		[SerializeField, SwrveResource("HoStar_1")]
		private int mHoStar1;
		[SerializeField, SwrveResource("HoStar_2")]
		private int mHoStar2;
		[SerializeField, SwrveResource("HoStar_3")]
		private int mHoStar3;
		[SerializeField, SwrveResource("HoStar_4")]
		private int mHoStar4;
		[SerializeField, SwrveResource("HoStar_5")]
		private int mHoStar5;

		[SerializeField, SwrveResource("HoSwap_1")]
		private int mHoSwap1;
		[SerializeField, SwrveResource("HoSwap_2")]
		private int mHoSwap2;
		[SerializeField, SwrveResource("HoSwap_3")]
		private int mHoSwap3;
		[SerializeField, SwrveResource("HoSwap_4")]
		private int mHoSwap4;
		[SerializeField, SwrveResource("HoSwap_5")]
		private int mHoSwap5;
		[SerializeField, SwrveResource("HoSwap_6")]
		private int mHoSwap6;
		[SerializeField, SwrveResource("HoSwap_7")]
		private int mHoSwap7;

		[SerializeField, SwrveResource("HoSize_1")]
		private int mHoSize1;
		[SerializeField, SwrveResource("HoSize_2")]
		private int mHoSize2;
		[SerializeField, SwrveResource("HoSize_3")]
		private int mHoSize3;
		[SerializeField, SwrveResource("HoSize_4")]
		private int mHoSize4;
		[SerializeField, SwrveResource("HoSize_5")]
		private int mHoSize5;
		[SerializeField, SwrveResource("HoSize_6")]
		private int mHoSize6;
		[SerializeField, SwrveResource("HoSize_7")]
		private int mHoSize7;

		[SerializeField, SwrveResource("HoIndex_1")]
		private int mHoIndex1;
		[SerializeField, SwrveResource("HoIndex_2")]
		private int mHoIndex2;
		[SerializeField, SwrveResource("HoIndex_3")]
		private int mHoIndex3;
		[SerializeField, SwrveResource("HoIndex_4")]
		private int mHoIndex4;
		[SerializeField, SwrveResource("HoIndex_5")]
		private int mHoIndex5;
		[SerializeField, SwrveResource("HoIndex_6")]
		private int mHoIndex6;
		[SerializeField, SwrveResource("HoIndex_7")]
		private int mHoIndex7;

		[SerializeField, SwrveResource("HoIndexFTUE2_1")]
		private int mHoIndexFTUE21;
		[SerializeField, SwrveResource("HoIndexFTUE2_2")]
		private int mHoIndexFTUE22;
		[SerializeField, SwrveResource("HoIndexFTUE2_3")]
		private int mHoIndexFTUE23;
		[SerializeField, SwrveResource("HoIndexFTUE2_4")]
		private int mHoIndexFTUE24;
		[SerializeField, SwrveResource("HoIndexFTUE2_5")]
		private int mHoIndexFTUE25;
		[SerializeField, SwrveResource("HoIndexFTUE2_6")]
		private int mHoIndexFTUE26;
		[SerializeField, SwrveResource("HoIndexFTUE2_7")]
		private int mHoIndexFTUE27;

		/// <summary>
		/// Keys are bracket positions 0 to 6 and values are score bounds; a score below a value
		/// falls in that bracket.
		/// </summary>
		private Dictionary<int, int> mIndex = new Dictionary<int, int>();
		private Dictionary<int, int> mIndexFTUE2 = new Dictionary<int, int>();
		private List<int> mSwap = new List<int>();
		private List<int> mSize = new List<int>();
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

		/// <summary>
		/// Each Fill method assigns a fresh collection, so repeated initialization replaces entries
		/// instead of duplicating them.
		/// </summary>
		private void Populate()
		{
			this.FillIndex();
			this.FillSwap();
			this.FillSize();
			this.FillStar();
		}

		private void FillIndex()
		{
			this.mIndex = new Dictionary<int, int>
			{
				{0, this.mHoIndex1},
				{1, this.mHoIndex2},
				{2, this.mHoIndex3},
				{3, this.mHoIndex4},
				{4, this.mHoIndex5},
				{5, this.mHoIndex6},
				{6, this.mHoIndex7}
			};

			this.mIndexFTUE2 = new Dictionary<int, int>
			{
				{0, this.mHoIndexFTUE21},
				{1, this.mHoIndexFTUE22},
				{2, this.mHoIndexFTUE23},
				{3, this.mHoIndexFTUE24},
				{4, this.mHoIndexFTUE25},
				{5, this.mHoIndexFTUE26},
				{6, this.mHoIndexFTUE27}
			};
		}

		private void FillSwap()
		{
			this.mSwap = new List<int>
			{
				this.mHoSwap1,
				this.mHoSwap2,
				this.mHoSwap3,
				this.mHoSwap4,
				this.mHoSwap5,
				this.mHoSwap6,
				this.mHoSwap7
			};
		}

		private void FillSize()
		{
			this.mSize = new List<int>
			{
				this.mHoSize1,
				this.mHoSize2,
				this.mHoSize3,
				this.mHoSize4,
				this.mHoSize5,
				this.mHoSize6,
				this.mHoSize7
			};
		}

		private void FillStar()
		{
		}

		public int GetSize(int score, bool isFTUE2Completed)
		{
			int index = GetIndex(score, isFTUE2Completed);
			// A position past the list's end yields the fallback of 4.
			if(this.mSize.Count > index)
			{
				return this.mSize[index];
			}

			return 4;
		}

		public int GetSwap(int score, bool isFTUE2Completed)
		{
			int index = GetIndex(score, isFTUE2Completed);
			if(this.mSwap.Count > index)
			{
				return this.mSwap[index];
			}

			return 4;	
		}

		private int GetIndex(int score, bool isFTUE2Completed)
		{
			// True selects mIndex and false selects mIndexFTUE2.
			Dictionary<int, int> indexes = isFTUE2Completed ? mIndex : mIndexFTUE2;

			// The result is the count of entries passed over, not pair.Key; with bounds 100, 200,
			// 300 a score of 150 passes 100, stops at 200 and returns 1, and a score below 100
			// returns 0.
			int i = 0;
			foreach(KeyValuePair<int, int> pair in indexes)
			{
				if(score < pair.Value)
				{
					return i;
				}

				i++;
			}

			// A score at or above every bound lands in the last bracket: seven entries give 6.
			return i - 1;
		}
	#endregion
}
