/*
 * Picks one daily reward by weighted chance from three parallel comma-separated lists of amounts,
 * chances and reward type names. PickRandom parses them into entries, shuffles the entries and
 * walks their running chance total against one random roll.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class RandomDailyRewardConfig : SwrveConfig
{
	#region RenamedVariables

	[SwrveResourceAttribute("Amounts")]
	[SerializeField]
	private string mAmountsArray;

	[SerializeField]
	[SwrveResourceAttribute("Chances")]
	private string mChancesArray;

	[SwrveResourceAttribute("Types")]
	[SerializeField]
	private string mTypesArray;

	#endregion

	public enum DailyRewardTypes
	{
		Cash,
		Donut,
		X9,
		Helper,
		Rewind,
		Energy
	}

	private class Entry
	{
		public DailyRewardTypes type;
		public int amount;
		public int chance;

		public Entry()
		{
			amount = 0;
			type = DailyRewardTypes.Cash;
			chance = 0;
		}
	}
	public void PickRandom(out DailyRewardTypes type, out int amount)
	{
		Dictionary<string, DailyRewardTypes> typesDict = new Dictionary<string, DailyRewardTypes>();

		foreach (DailyRewardTypes t in Enum.GetValues(typeof(DailyRewardTypes)))
		{
			typesDict[t.ToString().ToLowerInvariant()] = t;
		}

		string[] lAmounts = mAmountsArray.Split(',');
		string[] lChances = mChancesArray.Split(',');
		string[] lTypes = mTypesArray.Split(',');

		// Lists of unequal length are cut to the shortest; an entry with an unparsable amount or
		// chance, or a type name matching no enum value ignoring case, is skipped and adds nothing
		// to the total.
		int numRewards = Math.Min(lAmounts.Length, Math.Min(lChances.Length, lTypes.Length));

		List<Entry> entries = new List<Entry>(numRewards);

		int totalChance = 0;

		for (int i = 0; i < numRewards; i++)
		{
			int amountVal;
			if (!int.TryParse(lAmounts[i], out amountVal))
			{
				continue;
			}

			int chanceVal;
			if (!int.TryParse(lChances[i], out chanceVal))
			{
				continue;
			}

			string typeString = lTypes[i].ToLowerInvariant();
			if (!typesDict.ContainsKey(typeString))
			{
				continue;
			}

			totalChance += chanceVal;

			entries.Add(new Entry()
			{
				amount = amountVal,
				chance = chanceVal,
				type = typesDict[typeString]
			});
		}

		Shuffle(entries);

		// With chances 10, 30, 60 the roll lies in 0..99 and the first entry whose running sum
		// exceeds it wins, so each entry wins in proportion to its chance whatever the shuffled
		// order.
		int randomVal = UnityEngine.Random.Range(0, totalChance);

		int currentChance = 0;

		foreach (Entry e in entries)
		{
			currentChance += e.chance;
			if (currentChance > randomVal)
			{
				type = e.type;
				amount = e.amount;
				return;
			}
		}

		// Reached when no running sum exceeds the roll, as with a total chance of 0 where the roll
		// is 0; at least one valid entry is needed here.
		type = entries[0].type;
		amount = entries[0].amount;
	}

	/// <summary>
	/// Fisher-Yates shuffle: the int overload of Range excludes its upper bound, so each slot swaps
	/// with itself or a later slot.
	/// </summary>
	private static void Shuffle<T>(IList<T> items) where T : class
	{
		for (int i = 0; i < items.Count; ++i)
		{
			int randomIndex = UnityEngine.Random.Range(i, items.Count);
			Swap(items, i, randomIndex);
		}
	}

	private static void Swap<T>(IList<T> items, int a, int b) where T : class
	{
		T tmp = items[a];
		items[a] = items[b];
		items[b] = tmp;
	}
}
