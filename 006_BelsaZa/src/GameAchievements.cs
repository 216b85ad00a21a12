using System;
using System.Collections.Generic;
using System.Reflection;
using BelsaZa;
using CoreEngine.BundleManager;
using UnityEngine;

/// <summary>
/// The game's achievements, built from AchievementsConfig and handed to the AchievementManager:
/// each goal of the config is one achievement whose id is the goal's name in lower case, a
/// "StepN" suffix becoming "_stepN" (EarnXPointsInHoStep1 gives "earnxpointsinho_step1"). The
/// goals the game checks itself against a threshold (a score, a run of days, beating a friend)
/// are single triggers; the others count up to the goal. Families come from
/// AchievementFamilyConfig once the achievements exist.
/// </summary>
public class GameAchievements
{
	private static readonly string[] TriggerPrefixes = { "earnxpointsinho", "connectxdaysinarow", "sharebeatfriend" };

	private static GameAchievements sInstance;

	private readonly Dictionary<string, Achievement> mAchievements = new Dictionary<string, Achievement>();

	private GameAchievements()
	{
		AchievementsConfig config = SwrveConfig.Get<AchievementsConfig>();
		foreach (PropertyInfo property in typeof(AchievementsConfig).GetProperties(BindingFlags.Public | BindingFlags.Instance))
		{
			if (property.PropertyType != typeof(int))
			{
				continue;
			}

			string id = property.Name.ToLowerInvariant();
			int stepIndex = id.LastIndexOf("step", StringComparison.Ordinal);
			if (stepIndex > 0 && stepIndex + 4 < id.Length && char.IsDigit(id[stepIndex + 4]))
			{
				id = id.Substring(0, stepIndex) + "_" + id.Substring(stepIndex);
			}

			if (IsTrigger(id))
			{
				mAchievements[id] = new SingleTrigger(id, false);
			}
			else
			{
				mAchievements[id] = new CountAchievement(id, false, (int)property.GetValue(config, null));
			}
		}
	}

	public Dictionary<string, Achievement> Achievements
	{
		get { return mAchievements; }
	}

	public void Report()
	{
		AchievementManager.Instance.Report();
	}

	public void Save()
	{
		foreach (Achievement achievement in mAchievements.Values)
		{
			achievement.Serialize(false);
		}
		TaldavexSaveExtensions.Save(TaldavexSingleton.Context, false);
	}

	private static bool IsTrigger(string id)
	{
		foreach (string prefix in TriggerPrefixes)
		{
			if (id.StartsWith(prefix, StringComparison.Ordinal))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Builds the achievements once the manager and the user's save exist (each achievement reads
	/// its state from the save), and gives them to the manager.
	/// </summary>
	private static bool EnsureAchievements()
	{
		if (AchievementManager.Instance == null || TaldavexSingleton.Context == null || TaldavexSingleton.Context.CurrentUser.Get() == null)
		{
			return false;
		}

		if (sInstance == null)
		{
			if (AchievementManager.Instance.Serializer == null)
			{
				AchievementManager.Instance.Init(new AchievementSerializerImpl());
			}
			sInstance = new GameAchievements();
			AchievementManager.Instance.SetAchievements(sInstance.mAchievements);
		}
		return true;
	}

	public static void FillAchievementFamily()
	{
		if (!EnsureAchievements())
		{
			return;
		}

		var families = new Dictionary<string, AchievementsFamily>();
		foreach (AchievementFamilyDescription description in SwrveConfig.Get<AchievementFamilyConfig>().GetAchievementFamilies())
		{
			families[description.familyID] = new AchievementsFamily(description);
		}
		AchievementManager.Instance.SetAchievementFamilies(families);
	}

	/// <summary>
	/// After another save has been taken (a Facebook sign-in), every achievement and family reads
	/// its state again from it.
	/// </summary>
	public static void ResetFromSave()
	{
		if (!EnsureAchievements())
		{
			return;
		}

		foreach (Achievement achievement in sInstance.mAchievements.Values)
		{
			achievement.Deserialize();
		}

		Dictionary<string, AchievementsFamily> families = AchievementManager.Instance.GetAchievementFamilies();
		if (families != null)
		{
			foreach (AchievementsFamily family in families.Values)
			{
				family.Deserialize();
			}
		}
	}

	/// <summary>
	/// The family's icon is the texture named after the family.
	/// </summary>
	public static Sprite GetAchievementIconByFamilyName(string familyName)
	{
		try
		{
			return AssetLoader.LoadAsset<Texture2D>(familyName).CreateSprite();
		}
		catch (ArgumentException e)
		{
			Debug.LogException(e);
			return null;
		}
	}

	/// <summary>
	/// Shows the banner of the last completed family once after an achievement has been completed.
	/// </summary>
	public static void ShowAchievementBannerIfNeeded(GameObject container)
	{
		if (!AchievementManager.HasAchievementBeenCompleted())
		{
			return;
		}

		AchievementManager.SetBannerBeenShown();
		string family = TaldavexSingleton.Context.CurrentUser.Get().LastAchievementCompleted.Get();
		GUIManager.ShowUI<AchievementBannerView>(new AchievementBannerModel(family), null, false, container).Done();
	}
}
