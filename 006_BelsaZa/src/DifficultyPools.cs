using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The hidden objects of a scene by pool, from the easiest pool (first) to the hardest. A pool is
/// open to a player whose score on the scene reaches its RequieredRanking; a difficulty tier
/// draws its count of objects (HoDifficulty.difficultiesCount, one count per pool) at random from
/// the pool of the same index. Hidden objects are hidden by deactivating them.
/// </summary>
public class DifficultyPools : IDisposable
{
	private List<HiddenObjectPool> mPools;

	public DifficultyPools(List<HiddenObjectPool> pools)
	{
		mPools = pools;
	}

	/// <summary>
	/// Draws each tier's count from its pool; the objects already chosen (the clues) take the
	/// place of objects of the first tiers.
	/// </summary>
	public List<HiddenObject> GetHiddenObjectPoolFromDifficulty(EconomyConfig.HoDifficulty difficulty, int alreadyChosen)
	{
		var result = new List<HiddenObject>();
		int toSkip = alreadyChosen;
		for (int i = 0; i < difficulty.difficultiesCount.Length && i < mPools.Count; i++)
		{
			int count = difficulty.difficultiesCount[i];
			int skipped = Mathf.Min(count, toSkip);
			toSkip -= skipped;
			result.AddRange(PickRandom(mPools[i].mHiddenObjects, count - skipped));
		}
		return result;
	}

	/// <summary>
	/// Every object of the pools the score opens.
	/// </summary>
	public List<HiddenObject> GetHiddenObjectPool(int score, int alreadyChosen)
	{
		var result = new List<HiddenObject>();
		foreach (HiddenObjectPool pool in mPools)
		{
			if (score >= pool.RequieredRanking)
			{
				result.AddRange(pool.mHiddenObjects);
			}
		}
		return result;
	}

	/// <summary>
	/// Hides the pools the difficulty draws nothing from beyond its last tier.
	/// </summary>
	public void HideHarderPoolFromDifficulty(EconomyConfig.HoDifficulty difficulty)
	{
		int lastUsedPool = -1;
		for (int i = 0; i < difficulty.difficultiesCount.Length; i++)
		{
			if (difficulty.difficultiesCount[i] > 0)
			{
				lastUsedPool = i;
			}
		}

		for (int i = lastUsedPool + 1; i < mPools.Count; i++)
		{
			SetPoolActive(mPools[i], false);
		}
	}

	/// <summary>
	/// Hides the pools the score does not open yet.
	/// </summary>
	public void HideHarderPool(int score)
	{
		foreach (HiddenObjectPool pool in mPools)
		{
			if (score < pool.RequieredRanking)
			{
				SetPoolActive(pool, false);
			}
		}
	}

	/// <summary>
	/// The given number of objects drawn at random among all pools.
	/// </summary>
	public List<HiddenObject> GetRandomHiddenObject(int count)
	{
		var all = new List<HiddenObject>();
		foreach (HiddenObjectPool pool in mPools)
		{
			all.AddRange(pool.mHiddenObjects);
		}
		return PickRandom(all, count);
	}

	public void Dispose()
	{
		mPools = null;
	}

	private static List<HiddenObject> PickRandom(List<HiddenObject> source, int count)
	{
		var candidates = new List<HiddenObject>(source);
		var result = new List<HiddenObject>();
		while (result.Count < count && candidates.Count > 0)
		{
			int index = UnityEngine.Random.Range(0, candidates.Count);
			result.Add(candidates[index]);
			candidates.RemoveAt(index);
		}
		return result;
	}

	private static void SetPoolActive(HiddenObjectPool pool, bool active)
	{
		foreach (HiddenObject hiddenObject in pool.mHiddenObjects)
		{
			hiddenObject.gameObject.SetActive(active);
		}
	}
}
