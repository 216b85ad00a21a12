using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cost of each wall, one item per wall id (the resource uid).
/// </summary>
[SwrveClass("WallConfig")]
public class WallConfig : SwrveConfig
{
	[Serializable]
	public class WallData : SwrveClassItem
	{
		[SerializeField, SwrveResource("StarCost")]
		public int mStarCost;

		[SerializeField, SwrveResource("TimeWallLength")]
		public float mTimeWallLength;
	}

	[SerializeField]
	private List<WallData> mWalls = new List<WallData>();

	/// <summary>
	/// An unknown wall id costs nothing.
	/// </summary>
	public int GetStarWallCost(string wallId)
	{
		WallData wall = mWalls.Find(w => w.mUID == wallId);
		return wall != null ? wall.mStarCost : 0;
	}

	public float GetTimeWallLenght(string wallId)
	{
		WallData wall = mWalls.Find(w => w.mUID == wallId);
		return wall != null ? wall.mTimeWallLength : 0f;
	}

	public override object GetInstance(string uid)
	{
		WallData wall = mWalls.Find(w => w.mUID == uid);

		if (wall == null)
		{
			wall = new WallData();
			mWalls.Add(wall);
		}

		return wall;
	}

	public override List<object> GetAllInstance()
	{
		return mWalls.ConvertAll<object>(w => w);
	}
}
