/*
 * Declares the data interface the game uses for cases, tasks and hidden-object scenes, with most
 * queries returning promises that resolve later. A single shared instance is created lazily on
 * first read of Instance, defaulting to an ArticyData object.
 */
using System.Collections.Generic;
using Taldavex.Promise;
using SaveData;
using UnityEngine;

public abstract class GameData
{
	public enum DialogType
	{
		/// <summary>
		/// Numbering starts at 1, so Outro is 2 and Paying is 3; no member is 0, so a default
		/// DialogType matches none of them.
		/// </summary>
		Intro = 1,
		Outro,
		Paying
	}
	public enum BreakingChangeType
	{
		/// <summary>
		/// None is 0, so it is the default value.
		/// </summary>
		None,
		Begin,
		End
	}

	/// <summary>
	/// Stays null until Instance is first read; being protected, a derived class can assign it
	/// first, and Instance then returns that object instead.
	/// </summary>
	protected static GameData mInstance = null;

	public static GameData Instance {
		get {
			if (mInstance == null) {
				mInstance = new ArticyData ();
			}
			return mInstance;
		}
	}

	/// <summary>
	/// Both overloads load a case, one from a path and one from an already loaded TextAsset.
	/// </summary>
	public abstract IPromise InitCase (string path, bool loadFirstFragment = true);
	public abstract IPromise InitCase (TextAsset asset, bool loadFirstFragment = true);

	public abstract void ResetDelayedTask();
    public abstract void CompleteTask(TaskData task);
	public abstract IPromise Reset ();
	public abstract IPromise<List<TaskData>> GetAllTaskDataList();
	public abstract IPromise<List<HiddenObjectSceneData>> GetAvailableHO ();
	public abstract IPromise<List<HiddenObjectSceneData>> GetAllHO ();

	public abstract IPromise<List<CaseData>> GetAllCases ();
	public abstract IPromise<List<CaseData>> GetPlayableCasesInOrder (UserData userData);
	public abstract IPromise<List<string>> GetAvailableCases ();

	public abstract List<TaskData> GetNextFragments ();
	public abstract IPromise<TaskData> CheckForAutoPlayedFragment();
	public abstract List<TaskData> GetAllTaskData();

	public abstract Vector2 GetCasePosition (int caseNumber);
	public abstract IPromise UpdateCaseWithProgress (string caseName);
}
