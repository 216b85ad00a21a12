/// <summary>
/// This fake achievements can be manipulated easily without changing data.
/// </summary>
public class MockAchievementsFamily : AchievementsFamily
{
	/// <summary>
	/// Stored as ints and returned as floats by the progress overrides.
	/// </summary>
	private int mMockedFirstStepProgress;
	private int mMockedSecondStepProgress;
	private int mMockedThirdStepProgress;

	/// <summary>
	/// These defaults are replaced by the constructor arguments.
	/// </summary>
	private int mMockedFirstProgressNeeded = 10;
	private int mMockedSecondProgressNeeded = 20;
	private int mMockedThirdProgressNeeded = 30;

	/// <summary>
	/// The base receives null steps, so it skips reference registration, and SetTexts returns
	/// early, leaving the title and body ids as passed here. Reward amounts are 1, 2 and 3, and
	/// market ids are 4, 5 and 6. Deserialize still reads the "AchFam_Placeholder" entry from the
	/// user save.
	/// </summary>
	public MockAchievementsFamily(int firstStepProgress,
								  int firstStepNeeded,
	                              int secondStepProgress,
	                              int secondStepNeeded,
	                              int thirdStepProgress,
	                              int thirdStepNeeded,
	                              int rewardType = 0) :
	                              base(
		null
	  , null
	  , null
	  , "Placeholder"
	  , "Unlocalized title"
	  , "PlaceholderName"
	  , rewardType
	  , 1
	  , 2
	  , 3
	  , null
	  , 4
	  , 5
	  , 6)
	{
		// Setup achievements (separated from normal constructor because this one don't have any real achievements
		// behind it's data)
		mMockedFirstStepProgress = firstStepProgress;
		mMockedFirstProgressNeeded = firstStepNeeded;

		mMockedSecondStepProgress = secondStepProgress;
		mMockedSecondProgressNeeded = secondStepNeeded;

		mMockedThirdStepProgress = thirdStepProgress;
		mMockedThirdProgressNeeded = thirdStepNeeded;
	}

	/// <summary>
	/// For example, progress 20 with needs of 10, 20 and 30 makes the first and second steps
	/// complete but not the third.
	/// </summary>
	public void SetGlobalProgress(int progress)
	{
		mMockedFirstStepProgress = progress;
		mMockedSecondStepProgress = progress;
		mMockedThirdStepProgress = progress;
	}

	public override float FirstStepProgress
	{
		get
		{
			return mMockedFirstStepProgress;
		}
	}

	public override float SecondStepProgress
	{
		get
		{
			return mMockedSecondStepProgress;
		}
	}

	public override float ThirdStepProgress
	{
		get
		{
			return mMockedThirdStepProgress;
		}
	}

	public override int FirstStepAmountNeeded
	{
		get
		{
			return mMockedFirstProgressNeeded;
		}
	}

	public override int SecondStepAmountNeeded
	{
		get
		{
			return mMockedSecondProgressNeeded;
		}
	}

	public override int ThirdStepAmountNeeded
	{
		get
		{
			return mMockedThirdProgressNeeded;
		}
	}

	/// <summary>
	/// Because the base's ShouldBeClaimed reads these virtual properties, claimability follows the
	/// mocked numbers instead of real achievements.
	/// </summary>
	public override bool FirstStepCompleted
	{
		get
		{
			return mMockedFirstStepProgress >= mMockedFirstProgressNeeded;
		}
	}

	public override bool SecondStepCompleted
	{
		get
		{
			return mMockedSecondStepProgress >= mMockedSecondProgressNeeded;
		}
	}

	public override bool ThirdStepCompleted
	{
		get
		{
			return mMockedThirdStepProgress >= mMockedThirdProgressNeeded;
		}
	}
}
