using UnityEngine;
using Swrve.MessageCenter;
using System;

namespace Minigames.FindObject
{
	/// <summary>
	/// Instance of Find Object Mini Game
	/// </summary>
	public class FindObjectInstance : BaseInstance<FindObjectMinigame, FindObjectMinigame.RLD>
	{
		public override string MinigameName
		{
            get { return "FindObject"; }
        }

		public void ClearItemsPositions()
        {
            FindObjectMinigame es = mMinigame.GetComponent<FindObjectMinigame>();
            es.ClearItemsPositions(mRLD);
        }

        //using new game for checking pixels to prepare positions
		public void PreparePositionsForItems()
        {
            FindObjectMinigame es = mMinigame.GetComponent<FindObjectMinigame>();
            es.PreparePositionsForItems(mRLD, es);
        }
    }
}
