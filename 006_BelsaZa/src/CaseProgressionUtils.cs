using System.Collections;
using System.Collections.Generic;
using ArticyEngine;
using ArticyEngine.Structures;
using BelsaZa;
using UnityEngine;

/// <summary>
/// The progression of the current case, chapter by chapter. A case has three chapters, then the
/// LK chapters; the chapter reached is kept in the case's save (CurrentChapter, 1 for the first
/// chapter, 4 for the first LK chapter). Within a chapter the progress goes from 0 to 100 percent,
/// one padding per dialog of the chapter; the progress a dialog brings is recorded in the user's
/// CurrentProgressionType, which the case progress panel turns into its reward. Passing a star wall
/// marks the progression dirty: on the next case load the next chapter starts.
/// </summary>
public static class CaseProgressionUtils
{
	private const int NormalChapterCount = 3;
	private const string LKLocaleSuffix = "_LK";

	private static float sCurrentProgress;
	private static float sProgressPadding = 100f;

	static CaseProgressionUtils()
	{
		// The progress within a chapter is not saved: the first case load computes it.
		IsDirty = true;
	}

	public static bool IsDirty { get; set; }

	public static float ProgressPadding
	{
		get { return sProgressPadding; }
	}

	/// <summary>
	/// Percent of the current chapter done. Raising it records the progression type the case
	/// progress panel rewards: chapter completed at 100, in progress below.
	/// </summary>
	public static float CurrentProgress
	{
		get { return sCurrentProgress; }
		set
		{
			float newProgress = Mathf.Clamp(value, 0f, 100f);
			if (newProgress > sCurrentProgress && TaldavexSingleton.Context != null)
			{
				CaseProgressType type;
				if (newProgress >= 100f)
				{
					type = IsLKCase ? CaseProgressType.LKChapterCompleted : CaseProgressType.ChapterCompleted;
				}
				else
				{
					type = IsLKCase ? CaseProgressType.LKChapterInProgress : CaseProgressType.ChapterInProgress;
				}
				TaldavexSingleton.Context.CurrentUser.Get().CurrentProgressionType.Set((int)type);
			}
			sCurrentProgress = newProgress;
		}
	}

	/// <summary>
	/// The chapter reached in the current case's save, counted over the normal and LK chapters.
	/// </summary>
	private static int SavedChapter
	{
		get
		{
			string caseName = NavigationController.CurrentCase;
			if (string.IsNullOrEmpty(caseName) || TaldavexSingleton.Context == null)
			{
				return 1;
			}
			return TaldavexSingleton.Context.CurrentUser.Get().GetCaseData(caseName).CurrentChapter.Get();
		}
	}

	public static int CurrentChapter
	{
		get { return Mathf.Min(SavedChapter, NormalChapterCount); }
	}

	/// <summary>
	/// The LK chapter reached (1 for the first), 0 before the LK chapters.
	/// </summary>
	public static int LKChapter
	{
		get { return Mathf.Max(0, SavedChapter - NormalChapterCount); }
	}

	public static bool IsLKCase
	{
		get { return LKChapter > 0; }
	}

	public static string CurrentLKLocaleID
	{
		get { return NavigationController.CurrentCase + LKLocaleSuffix; }
	}

	public static int GetCurrentCaseChapter(bool isLK = false)
	{
		return isLK ? LKChapter : CurrentChapter;
	}

	/// <summary>
	/// The progression a dialog brings: none (DEFAULT) outside a case, else progress in the
	/// current chapter.
	/// </summary>
	public static CaseProgressType GetCaseProgressionType()
	{
		if (string.IsNullOrEmpty(NavigationController.CurrentCase))
		{
			return CaseProgressType.DEFAULT;
		}
		return IsLKCase ? CaseProgressType.LKChapterInProgress : CaseProgressType.ChapterInProgress;
	}

	/// <summary>
	/// After a star wall (a chapter finished), the case's save moves to the next chapter and its
	/// progress starts over; then the padding is the share of one of the dialogs still to play
	/// before the next star wall.
	/// </summary>
	public static void CalculProgressionPercent()
	{
		if (sCurrentProgress >= 100f && !string.IsNullOrEmpty(NavigationController.CurrentCase))
		{
			var chapter = TaldavexSingleton.Context.CurrentUser.Get().GetCaseData(NavigationController.CurrentCase).CurrentChapter;
			chapter.Set(chapter.Get() + 1);
			sCurrentProgress = 0f;
		}

		int dialogsLeft = CountDialogsBeforeNextWall();
		sProgressPadding = dialogsLeft > 0 ? (100f - sCurrentProgress) / dialogsLeft : 0f;
		IsDirty = false;
	}

	/// <summary>
	/// Walks the story from the fragments available now, through the ones not completed, and
	/// stops at the star walls (the ends of the chapter).
	/// </summary>
	private static int CountDialogsBeforeNextWall()
	{
		int dialogs = 0;
		var seen = new HashSet<uint>();
		var queue = new Queue<IArticyObject>(ArticyWrapper.FindAvailableFragmentsOfType<TemplateEntity>());
		while (queue.Count > 0)
		{
			IArticyObject fragment = queue.Dequeue();
			if (fragment == null || !seen.Add(fragment.Ref.ObjectId) || ArticyWrapper.IsFragmentCompleted(fragment) || fragment is BaseStarsWall)
			{
				continue;
			}
			if (fragment is DialogTemplate)
			{
				dialogs++;
			}
			foreach (object next in ArticyWrapper.GetNextFragments(fragment).Values)
			{
				foreach (IArticyObject nextFragment in (IEnumerable)next)
				{
					queue.Enqueue(nextFragment);
				}
			}
		}
		return dialogs;
	}
}
