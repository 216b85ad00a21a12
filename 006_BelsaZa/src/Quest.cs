using UnityEngine;
using System.Collections.Generic;
using CoreEngine.BundleManager;

public class Quest : MonoBehaviour 
{
	//Const holding the suffix needed for plurial quest type. EX : EarnXP -> EarnXP_PLU
	//This will be the case if the target is greater than 1.
	public const string PlurielSuffix = "_PLU";

	private const string CoolDownText = "{0}h{1}m{2}s";
	
	//Variable used to define the max height and width we want for our reward icons.
	//Allow us to resize lower quality icons.
	private const float MaxRewardIconWidth = 75;
	private const float MaxRewardIconHeight = 50;

	//Define the menu to show while quest is active
	[SerializeField]
	private GameObject mActiveQuest = null;
	
	//Define the menu to show while quest is in cooldown
	[SerializeField]
	private GameObject mCoolDownQuest = null;

	//Active quest text : Reward amount
	[SerializeField]
	private UnityEngine.UI.Text mRewardAmount = null;

	//Active quest text : Active quest description
	[SerializeField]
	private UnityEngine.UI.Text mQuestText = null;

	//Active quest element : Progress bar
	[SerializeField]
	private ProgressBar mProgressBar = null;

	//Active quest element : Reward icon
	[SerializeField]
	private UnityEngine.UI.Image mRewardIcon = null;

	//Active quest element : Icon visible near progress bar
	[SerializeField]
	private UnityEngine.UI.Image mActiveQuestIcon = null;

	//Cooldown quest element : Icon
	[SerializeField]
	private UnityEngine.UI.Image mCooldownQuestIcon = null;

	//Cooldown quest text : Cooldown duration
	[SerializeField]
	private UnityEngine.UI.Text mTimerText = null;

	//Own in-cooldown value
	bool mCooldownEnded = false;
	
	//Quest item containing all necessary data
	QuestItem.Quest mQuestItem;
	
	public QuestItem.Quest QuestItem
	{
		get{return mQuestItem;}
	}

	//Dictionary that associates reward key to the right sprite key
    public static Dictionary<string, string> RewardIconMap = new Dictionary<string, string>
	{
		{ "Energy", "gui_icon_energy" },
		{ "Cash", "gui_icon_cash" },
		{ "ConsumableSmall", "gui_icon_food_1" },
		{ "ConsumableMedium", "gui_icon_food_2" },
		{ "ConsumableLarge", "gui_icon_food_3" },
		{ "TimeBooster", "gui_icon_tactical_booster_1" },
		{ "HelperBooster", "gui_icon_tactical_booster_2" },
		{ "MultiplierBooster", "gui_icon_tactical_booster_3" }
	};

    //Dictionary that associates quest key to the right sprite key
    public static Dictionary<string, string> QuestIconMap = new Dictionary<string, string>
	{
        { QuestController.QuestAction.CollectClue.ToString(), "gui_dailychallenge_collectxclues" },
        { QuestController.QuestAction.PlayTask.ToString(), "gui_dailychallenge_playxtasks" },
		{ QuestController.QuestAction.PlayCrimeScene.ToString(), "gui_dailychallenge_playxho" },
        { QuestController.QuestAction.PlaySwap.ToString(), "gui_dailychallenge_playxswap" },
        { QuestController.QuestAction.PlayTimeAttack.ToString(), "gui_dailychallenge_playxtimeattack" },
        { QuestController.QuestAction.PlayTimeWall.ToString(), "gui_dailychallenge_playxtimewall" },
        { QuestController.QuestAction.PlayMinigame.ToString(), "gui_dailychallenge_playxminigame" },
        { QuestController.QuestAction.PlayDialog.ToString(), "gui_dailychallenge_playxdialogue" },
        { QuestController.QuestAction.EarnXP.ToString(), "gui_dailychallenge_earnxp" },
        { QuestController.QuestAction.EarnCoins.ToString(), "gui_dailychallenge_earnvip" },
        { QuestController.QuestAction.EarnCash.ToString(), "gui_dailychallenge_earnmoney" },
        { QuestController.QuestAction.EarnStars.ToString(), "gui_dailychallenge_earnxstars" },
        { QuestController.QuestAction.ReachHoScore.ToString(), "gui_dailychallenge_scorexho" },
        { QuestController.QuestAction.UseHint.ToString(), "gui_dailychallenge_spendxhint" }
    };

	/// <summary>
	/// Inits the GUI content with the proper quest
	/// </summary>
	public void Init(QuestItem.Quest q)
	{
		mQuestItem = q;

		//Toggle the menu we want to see
		mActiveQuest.SetActive(!mQuestItem.InCooldown && !IsPreviouslyCompleted);
		mCoolDownQuest.SetActive(mQuestItem.InCooldown || IsPreviouslyCompleted);

		//Call method to set text based on the current state of the quest
		if(!mQuestItem.InCooldown)
		{
			SetActiveTexts();
			SetRewardIcon();
		}
		SetQuestIcon();

		//Call to init the progress bar
		InitProgressBar();
	}

	/// <summary>
	/// A quest holding a previously completed uid is shown in the cooldown menu until the next
	/// update swaps it in.
	/// </summary>
	private bool IsPreviouslyCompleted {
		get
		{
			return !string.IsNullOrEmpty (mQuestItem.PreviouslyCompletedQuest);
		}
	}

	private void SetActiveTexts()
	{
		// Reward amount is shown with thousands separators, e.g. 1500 gives "x1,500".
		mRewardAmount.text = string.Format("x{0}",mQuestItem.RewardAmount.ToStringWithThousandsSeparator());
		// A target above 1 uses the plural locale key, e.g. EarnXP becomes EarnXP_PLU.
		string localID = mQuestItem.GetTargetValue() > 1 ? mQuestItem.mLocaleID + PlurielSuffix : mQuestItem.mLocaleID;
		string valueReplacement = string.Format("<color=#ffd512ff>{0}</color>",mQuestItem.GetTargetValue().ToStringWithThousandsSeparator());
		mQuestText.text = string.Format(LocalizationManager.GetLocal(localID),valueReplacement);
	}

	private void SetRewardIcon()
	{
		//Get the reward icon from the ResourceLoader GUI bundle
		string iconName = string.Empty;
		if(RewardIconMap.ContainsKey(mQuestItem.mRewardType))
		{
			iconName = RewardIconMap[mQuestItem.mRewardType];
			mRewardIcon.sprite = AssetLoader.LoadAsset<Texture2D>(iconName).CreateSprite();
			
			//Check for a possible issue with those 2 icons and change the attributes accordingly
			var layout = mRewardIcon.GetComponent<UnityEngine.UI.LayoutElement>();
			// Only one dimension is capped: a wide sprite caps width, otherwise a tall one caps
			// height, otherwise width follows the sprite.
			if(mRewardIcon.sprite.rect.width > MaxRewardIconWidth)
			{
				layout.preferredWidth = MaxRewardIconWidth;
			}
			else if(mRewardIcon.sprite.rect.height > MaxRewardIconHeight)
			{
				layout.preferredHeight = MaxRewardIconHeight;
			}
			else
			{
				layout.preferredWidth = mRewardIcon.sprite.rect.width;
			}
		}
	}
	
	private void SetQuestIcon()
	{
		//Get the quest action icon from the ResourceLoader GUI bundle
        UnityEngine.UI.Image HUDIcon = mQuestItem.InCooldown ? mCooldownQuestIcon : mActiveQuestIcon;
		string HUDIconName = string.Empty;
		if(QuestIconMap.ContainsKey(mQuestItem.mQuestAction))
		{
            HUDIconName = QuestIconMap[mQuestItem.mQuestAction];
            try
            {
                Object HUDAssetType = AssetLoader.LoadAsset<Object>(HUDIconName);
                if (HUDAssetType == null) return;


                // The loaded asset may be a Sprite or a Texture2D; anything else reaches the
                // Texture2D cast.
                if (HUDAssetType.GetType() == typeof(Sprite)) HUDIcon.sprite = (Sprite)HUDAssetType;
                else HUDIcon.sprite = ((Texture2D)HUDAssetType).CreateSprite();
            }
            catch (System.ArgumentException e)
            {
                Debug.LogException(e);
                Debug.LogError("Sprite(s) not found");
            }
		}
	}

	private void SetCooldownTexts()
	{
		mTimerText.text = LocalizationManager.GetLocal("QUEST_TIMER");
	}

	/// <summary>
	/// Inits the progress bar.
	/// </summary>
	private void InitProgressBar() 
	{
		// Integer division comes before the multiply, so progress 3 of target 4 gives 0, and only
		// a full target gives 100.
		int progressPercent = (mQuestItem.Progress/mQuestItem.GetTargetValue())*100;

		// The bar maximum is the target count, while the starting value passed is a percentage.
		mProgressBar.Maximum = mQuestItem.GetTargetValue();
		mProgressBar.SetTargetValue(progressPercent,true);
	}
	
	/// <summary>
	/// Updates the progress bar.
	/// </summary>
	public void UpdateProgressBar() 
	{
		if(mQuestItem == null)
			return;
		
		// Active quests show the raw progress count, not a percentage, on every frame.
		if(mQuestItem.InCooldown == false && !IsPreviouslyCompleted)
		{
			//We call directly set and not animate to avoid smooth out of timer. We want the real interger value to be displayed
			mProgressBar.SetTargetValue(mQuestItem.Progress,true);
		}
		else if (mCooldownEnded == false || IsPreviouslyCompleted)
		{
			System.TimeSpan timeLeft = mQuestItem.CooldownTimeLeft;

			SetCooldownTexts();
			//We check if the cooldown timer ended
			if(timeLeft.TotalMilliseconds <= 0 || IsPreviouslyCompleted)
			{
				mCooldownEnded = true;
				//If the cooldown is over we switch the menus. We set the values we want. 
				//We need to query the QuestController to have a valid mQuestItem saved with the (saveable) changes. Otherwise, the current Quest item being used in the ProgressView will not contain the ones we need.
				if(IsPreviouslyCompleted == false)
				{
					// The replacement comes from the controller so this view holds the same object
					// that gets saved.
					mQuestItem = QuestController.ReplaceQuest(mQuestItem.mUID);
				}
				else 
				{
					// Clearing the uid makes the next update take the active branch.
					mQuestItem.PreviouslyCompletedQuest = string.Empty;
				}
				SetActiveTexts();
				SetQuestIcon();
				InitProgressBar();
				SetRewardIcon();

				//Play the apparition animation of the new Quest. Also animate the depart of the old quest
				GetComponent<Animation>().Play("ShowNewQuest");
			}
		}
	}
}
