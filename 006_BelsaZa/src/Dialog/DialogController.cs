/*
 * Drives a scripted dialog scene as a singleton UI controller. After Awake it waits for the end of
 * one frame, and then Init copies the current dialog's entries, adds a placeholder entry if there
 * are none, and shows the first one. Each ShowNextDialog call passes the entry at mIndex to
 * DialogStateMachine, along with the speaker and listener asset names, and then advances mIndex.
 * When the entries run out, a kill dialog schedules minigame completion; any other dialog goes
 * through Finish, which records quest, achievement and resource changes and then fades to black
 * before calling DialogHelper.Finish. In flow tool builds, debug labels also show the dialog kind,
 * the background and the entry type.
 */
namespace Dialog
{
	#region References
	using System.Collections;
	using System.Collections.Generic;
	using System.Reflection;

	using UnityEngine;
	using UnityEngine.UI;

	using Minigames.Internal;

	using FenteRa.Analytics;

	using ArticyEngine;
	using ArticyEngine.Structures;

	using static TaldavexSingleton;
	using BelsaZa;
	using DG.Tweening;
	using System;

	#endregion

	public class DialogController : MonoSingletonPrefab<DialogController>
	{
		#region Editor Fields
		[SerializeField]
		private Text mDescription;
		/// <summary>
		/// These debug labels are filled only when FlowToolUtils.IsFlowTool is set, and are emptied
		/// otherwise or by ResetFlowToolLabels.
		/// </summary>
		[SerializeField]
		private Text mLabel_Type;
		[SerializeField]
		private Text mLabel_DialogType;
		[SerializeField]
		private Text mLabel_BackgroundName;

		/// <summary>
		/// Finish makes the next button and both skip buttons non-interactable, so they cannot be
		/// pressed again while the scene fades out.
		/// </summary>
		[SerializeField]
		private Button mNextButton;
		[SerializeField]
		private Button mRightSkipButton;
		[SerializeField]
		private Button mLeftSkipButton;

		[SerializeField]
		private SkipIndicator mSkipIndicator;
		#endregion

		#region Private Fields
		/// <summary>
		/// Working copy of the current dialog's entries, assigned by Init. After Init it holds at
		/// least one entry, because InitEmptyDialog adds a placeholder to an empty list.
		/// </summary>
		public List<IArticySubDialog> DialogContentList;

		/// <summary>
		/// Index of the next entry to display. It starts at 0 and advances only when DisplayText
		/// succeeds, so it stops at DialogContentList.Count.
		/// </summary>
		private int mIndex;
		private bool dialogStart;
		/// <summary>
		/// One-shot guard that makes Finish run its bookkeeping and fade only once, however many
		/// times it is called.
		/// </summary>
		private bool mFinishInProgress;
		/// <summary>
		/// One-shot guard that keeps repeated ShowNextDialog calls past the end of a kill dialog
		/// from scheduling minigame completion more than once.
		/// </summary>
		private bool mKillCompletionScheduled;

		/// <summary>
		/// Captured in Init and checked in the Finish fade callback to decide whether case progress
		/// is advanced.
		/// </summary>
		private CaseProgressType mProgressType;

		private static System.Action sDialogAction;
   
        #endregion

        /// <summary>
        /// Last type label text shown in flow tool builds; the label is rewritten only when this
        /// value changes.
        /// </summary>
        private string mType = string.Empty;


        /// <summary>
        /// Write-only. The assignment is ignored while the phone dialog state is active, so phone
        /// scenes keep their own description text.
        /// </summary>
        public static string Description
        {
            set
            {
                if (!PhoneDialogState.Instance.isActiveState)
                    Instance.mDescription.text = value;
            }
        }

		/// <summary>
		/// Index of the entry currently on screen. For example, the first ShowNextDialog displays
		/// index 0 and sets mIndex to 1, so CurrentIndex is 0.
		/// </summary>
		private int CurrentIndex
		{
			get
			{
				return mIndex - 1;
			}
		}

		public static int GlobalIndex
		{
			get
			{
				return Instance.CurrentIndex;
			}
		}

		private CharacterNameInfo _currentSpeaker;
		/// <summary>
		/// Speaker resolved by the most recent successful DisplayText call.
		/// </summary>
		public string currentSpeaker { get { return _currentSpeaker.AssetName; } }

		public string CurrentSpeakerLocalizedName { get { return _currentSpeaker.LocalizedName; } }

		private bool _speakerSimmetric = false;

		public bool speakerSimmetric { get { return _speakerSimmetric; } }

		private Dictionary<string, CharacterCtrl> controllerPerCharacter = new Dictionary<string, CharacterCtrl>();
		private List<string> currentCharacters = new List<string>();

		/// <summary>
		/// Maps asset names to localized names for every speaker and listener seen so far. The
		/// first mapping found for a name is kept.
		/// </summary>
		public Dictionary<string, string> CharNameMapping = new Dictionary<string, string>();

		#region MonoBehaviour
		public void OnEnable()
		{
		}

		public void ResetFlowToolLabels()
		{
			mDescription.text = string.Empty;
			mLabel_DialogType.text = string.Empty;
			mLabel_BackgroundName.text = string.Empty;
			mLabel_Type.text = string.Empty;
		}

		public void OnDisable()
		{

		}

		/// <summary>
		/// Clears all DOTween tweens before the singleton teardown, so no pending tween keeps
		/// driving UI that is being destroyed.
		/// </summary>
		protected override void OnDestroy ()
		{
			DOTween.Clear (false);
			base.OnDestroy ();
		}

		/// <summary>
		/// Copies the entries into a new list, so adding a placeholder never alters the list held
		/// by DialogData.
		/// </summary>
		public void Init()
		{
			DialogData dialogData = DialogHelper.CurrentDialog;
			var dialogContentList = new List<ArticyEngine.IArticySubDialog>(dialogData.DialogContentList);

			InitEmptyDialog(dialogData, dialogContentList);

			this.DialogContentList = dialogContentList;

            if (!FTUEUtils.IsFtue2Completed)
            {
                var name = "Dialog;Started";
                var parameters = new Dictionary<string, object>()
                {
                    { "dialog", dialogData.TaskName }
                };
                FenteRaAnalytics.LogEvent(name, parameters);
            }

			// Per-character state from any earlier dialog is dropped before the first entry is
			// shown.
			currentCharacters.Clear();
			controllerPerCharacter.Clear();

            this.mProgressType = CaseProgressionUtils.GetCaseProgressionType();

			// Must run before ShowNextDialog, because it initializes DialogStateMachine, which
			// DisplayText updates.
			InitDebugInformation(dialogData);
			ShowNextDialog();
		}

		/// <summary>
		/// Adds a fragment whose text names the task, so an empty dialog shows a message instead of
		/// going straight to Finish on its first step.
		/// </summary>
		private static void InitEmptyDialog(DialogData dialogData, List<IArticySubDialog> dialogContentList)
		{
			if(dialogContentList.Count == 0)
			{
				SubDialogDialogueFragment subDialog = new SubDialogDialogueFragment();
				subDialog.TechnicalName = string.Empty;
				subDialog.Text = string.Format("Text is missing for dialog : {0} ", dialogData.TaskName);
				dialogContentList.Add(subDialog);
			}
		}

		private void InitDebugInformation(DialogData dialogData)
		{

			if(FlowToolUtils.IsFlowTool)
			{
				mLabel_BackgroundName.text = dialogData.Background;

				// The dialog kind comes from the AssociatedArticyObjectAttribute on the runtime
				// type of the dialog data. An unmatched associated type leaves the label empty.
				var attributes = dialogData.GetType().GetCustomAttributes(typeof(AssociatedArticyObjectAttribute), false);
				if (attributes.Length > 0)
				{
					var attribute = attributes[0] as AssociatedArticyObjectAttribute;
					var type = attribute.AssociatedType;
					string dialogType = string.Empty;
					if (type == typeof(BaseDialogue))
					{
						dialogType = "Dialog";
					}
					else if (type == typeof(KillDialog))
					{
						dialogType = "Kill";
					}
					else if (type == typeof(ExaminationDialog))
					{
						dialogType = "Interrogation";
					}
					else if (type == typeof(MeetingDialog))
					{
						dialogType = "Meeting";
					}
					else if (type == typeof(ArrestDialog))
					{
						dialogType = "Arrest";
					}

					mLabel_DialogType.text = dialogType;
				}

                // The raw dialog description is shown only when there is no locale and no phone
                // dialog is active.
                if (FlowToolUtils.NoLocale && !PhoneDialogState.Instance.isActiveState)
                {
                    mDescription.text = DialogHelper.CurrentDialog.Description;
                }
                else
                {
                    mDescription.text = string.Empty;
                }
			}
			else
			{
				mDescription.text = string.Empty;
				mLabel_DialogType.text = string.Empty;
			}

			// Runs in every build, not only in flow tool builds.
			MonoSingletonPrefab<DialogStateMachine>.Instance.Initialize(dialogData);
		}

		/// <summary>
		/// Returns false once index reaches the end of the list, or when no list is set.
		/// ShowNextDialog treats that as the end of the dialog.
		/// </summary>
		public bool DisplayText(int index)
		{
			if (DialogContentList != null && index < DialogContentList.Count)
			{
				// Defaults to an empty name info when the entry has no listeners.
				CharacterNameInfo currentListener = new CharacterNameInfo();

				var dialogContent = DialogContentList[index];

				_currentSpeaker = DialogHelper.GetSpeakerNameInfo(dialogContent);
				var currentSpeaker = _currentSpeaker;

                _speakerSimmetric = DialogHelper.GetSpeakerSymmetric(DialogContentList[index]);

				if (dialogContent.GetListenersTechnicalName().Count > 0)
				{
					currentListener = DialogHelper.GetListenerNameInfo(dialogContent);
				}

				// ContainsKey is checked first because Dictionary.Add throws on a duplicate key,
				// and speakers repeat across entries.
				if (!CharNameMapping.ContainsKey (currentSpeaker.AssetName)) {
					CharNameMapping.Add (currentSpeaker.AssetName, currentSpeaker.LocalizedName);
				}
				if (!CharNameMapping.ContainsKey (currentListener.AssetName)) {
					CharNameMapping.Add (currentListener.AssetName, currentListener.LocalizedName);
				}

				// Hands the entry and both asset names to the state machine, which does the actual
				// presentation.
				MonoSingletonPrefab<DialogStateMachine>.Instance.UpdateDialog(DialogContentList[index], currentSpeaker.AssetName, currentListener.AssetName);

                if (FlowToolUtils.IsFlowTool)
                {
                    string type = GetNicifiedType(dialogContent);
                    if (type != mType)
                    {
                        mType = type;
                        mLabel_Type.text = type;
                        // Plain DialogueFragment entries are shown in red and every other type in
                        // black.
                        if (dialogContent is ArticyEngine.Structures.DialogueFragment)
                        {
                            mLabel_Type.color = Color.red;
                        }
                        else
                        {
                            mLabel_Type.color = Color.black;
                        }
                    }
                }

				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// The first matching check wins, so order matters for types that derive from one another.
		/// Unmatched types fall back to their runtime type name.
		/// </summary>
		private static string GetNicifiedType(IArticySubDialog dialog)
		{
			if (dialog is TextoDialogueFragment)
			{
				return "Texto";
			}
			else if (dialog is PhoneCallDialogueFragment)
			{
				return "Phone Call";
			}
			else if (dialog is SubDialogDialogueFragment)
			{
				return "Sub Dialog";
			}
			else if (dialog is DialogueFragment)
			{
				return "Sub Dialog";
			}
			else if (dialog is SubDialogBackDialogueFragment)
			{
				return "Sub Dialog (dos)";
			}
			else
			{
				return dialog.GetType().Name;
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Either advances to the next entry or, once DisplayText fails, ends the dialog in one of
		/// two ways depending on its kind.
		/// </summary>
		public void ShowNextDialog()
		{
			if (this.DisplayText(mIndex))
			{
				mIndex++;
			}
			else if (this.IsKillDialogue())
			{
				// Repeated calls after the end of a kill dialog return here without scheduling
				// completion again.
				if (mKillCompletionScheduled)
				{
					return;
				}
				mKillCompletionScheduled = true;
				mSkipIndicator.gameObject.SetActive(false);

				// De-activate dialog events
				MonoSingletonPrefab<DialogStateMachine>.Instance.HideTextAndVignettes();
				KillDialogState.instance.HideAnyBottomText();
				KillDialogState.instance.HideTopText();

				// The delay equals the vignette fade-out time, so the minigame completes only
				// after the text and vignettes have hidden.
				this.DelayedAction(() =>
					{
						BaseMinigame.Instance.Completed();
					}, MonoSingletonPrefab<DialogSettings>.Instance.vignetteOutTweenTime);
			}
			else
			{
				this.Finish();
			}
		}

		/// <summary>
		/// Uses the same attribute lookup as InitDebugInformation; true only when the associated
		/// type is KillDialog.
		/// </summary>
		private bool IsKillDialogue()
		{
			var attributes = DialogHelper.CurrentDialog.GetType().GetCustomAttributes(typeof(AssociatedArticyObjectAttribute), false);
			if (attributes.Length > 0)
			{
				var attribute = attributes[0] as AssociatedArticyObjectAttribute;
				var type = attribute.AssociatedType;
				if (type == typeof(ArticyEngine.Structures.KillDialog))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Analytics, quests, achievements and resource spending are recorded at once; the fade and
		/// DialogHelper.Finish follow after the vignette fade-out delay.
		/// </summary>
		public void Finish()
		{
			if(!mFinishInProgress)
			{
                mFinishInProgress = true;
                mNextButton.interactable = false;
                mLeftSkipButton.interactable = false;
                mRightSkipButton.interactable = false;

                if (!FTUEUtils.IsFtue2Completed)
                {
                    var name = "Dialog;Completed";
                    var parameters = new Dictionary<string, object>()
                    {
                        { "dialog", DialogHelper.CurrentDialog.TaskName}
                    };
                    FenteRaAnalytics.LogEvent(name, parameters);
                }

                QuestController.SendAddEvent(QuestController.QuestAction.PlayDialog, 1);

                // Only when the dialog's type value is 3 does it count as a task: the quest event
                // and achievements are reported, and then either the task cost is added to the
                // case's spent stars or the recorded cash amount is spent, depending on the last
                // resource used.
                if (DialogHelper.CurrentDialog.Dialog.DialogType == 3)
                {
                    QuestController.SendAddEvent(QuestController.QuestAction.PlayTask, 1);

                    UpdatePayingDialogsAchievement();

                    // Substract Stars if Apply
                    if (NavigationController.mTodoLastResourcesUsed == ResourceType.Star)
                        TaldavexSingleton.Context.CurrentUser.Get().GetCaseData(NavigationController.CurrentCase).SpentStars.Value += NavigationController.CurrentTaskData.GetTaskCost();

                    // Susbstract Money if Apply
                    if (NavigationController.mTodoLastResourcesUsed == ResourceType.Cash)
						ResourcesHelper.SpendResource(ResourceType.Cash, "PlayDialog", NavigationController.mTodoLastResourcesUsedAmount, 1, true);
                }

				MonoSingletonPrefab<DialogStateMachine>.Instance.HideTextAndVignettes();

				// Waiting for the vignette fade-out time lets HideTextAndVignettes finish before
				// the fade to black starts.
				this.DelayedAction(() =>
					{
						MonoSingletonPrefab<FadeController>.Instance.CompleteAndFadeToBlack(MonoSingletonPrefab<DialogSettings>.Instance.fadeTime, () =>
							{
								// Case progress grows by ProgressPadding only for a non-default
								// progress type, and only when the previous main scene was not the
								// world map.
								if(this.mProgressType != CaseProgressType.DEFAULT && NavigationController.PreviousMainScene != Scenes.WorldMap)
								{
									CaseProgressionUtils.CurrentProgress += CaseProgressionUtils.ProgressPadding;
								}
								DialogHelper.Finish();
							});

                        
					}, MonoSingletonPrefab<DialogSettings>.Instance.vignetteOutTweenTime);
			}
		}

        /// <summary>
        /// Update the achievement "Complete a paying dialog"
        /// </summary>
        private void UpdatePayingDialogsAchievement()
        {
            AchievementManager.ReportCountAchievementById("completexpayingdialogseasy", 1);
            AchievementManager.ReportCountAchievementById("completexpayingdialogs_step2", 1);
            AchievementManager.ReportCountAchievementById("completexpayingdialogsmedium", 1);
        }
		#endregion

		#region MonoBehaviour
		/// <summary>
		/// Init is not called directly; StartEnum defers it to the end of the first frame.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();

			mSkipIndicator.Initialize();

			StartCoroutine(StartEnum());
		}

		/// <summary>
		/// Removes itself from HideLoadEvent before starting, so one load event starts the dialog
		/// only once.
		/// </summary>
		private void StartDialog ()
		{
			LoadingController.HideLoadEvent -= StartDialog; 
			StartCoroutine(StartEnum());
		}

		private IEnumerator StartEnum()
		{
			//Wait for end of frame and initialize.
			yield return new WaitForEndOfFrame();
			Init();
		}

		/// <summary>
		/// Returns the entry at CurrentIndex, or null once that index is past the end of the list.
		/// </summary>
		public IArticySubDialog PeekNextSubdialog()
		{

			int index = mIndex - 1;

			if (index < DialogContentList.Count)
			{
				return DialogContentList[index];
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Static helpers act on the singleton instance, so they need a live DialogController.
		/// </summary>
		public static void HideSkipButton()
		{
			Instance.mRightSkipButton.gameObject.SetActive(false);
			Instance.mLeftSkipButton.gameObject.SetActive(false);
		}

		public static void EnableSkipButton(bool active)
		{
			Instance.mRightSkipButton.interactable = active;
			Instance.mLeftSkipButton.interactable = active;
		}
		#endregion
	}
}
