/*
 * Shows a scrollable grid of social-network friends with check boxes and passes the checked ones
 * on in one of two modes, inviting or gifting, chosen by Initialize. The view holds the shared
 * state: the friend list, a user-id-to-index mapping with check flags, and a running checked
 * count. The selected IStrategy decides what the progress text shows, which buttons appear, and
 * what apply and a processed batch mean. Initialize runs first, then InitFriends, whose strategy
 * calls ShowFriends to build a fixed pool of elements. Apply raises OnUserProcessedClicked, a
 * processed batch fed to the strategy's ProcessedUsers comes back through UpdateUserAfterProcessed
 * to rebuild the list, and RepositionRow recycles pooled elements as the container scrolls.
 */
using CoreEngine.Loader;
using CoreEngine.Social;

namespace BelsaZa
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using BelsaZa;
    using CoreEngine;
    using TaldavexDexterApi;
    using QA;
    using SaveData;
    using UnityEngine.UI;
    using UnityEngine;
    using UnityEngine.Advertisements;

    /// <summary>
    /// The view for FriendInvitePresenter. It owns the grid, the mapping and the checked count, and
    /// forwards mode-specific work to the IStrategy chosen in Initialize. The strategies reach into
    /// its private fields through Parent.
    /// </summary>
    [GUIAttribute(typeof(FriendInvitePresenter))]
    public class FriendInviteView : GUIBaseView, IGUIView, IFriendInviteView
    {
        #region Nested type

        /// <summary>
        /// Contract for the two modes. The view sets Parent and Presenter before calling Init.
        /// Value and MaxValue fill slots {0} and {1} of ProgressBarString in UpdateProgressBarText.
        /// </summary>
        public interface IStrategy
        {
            FriendInvitePresenter Presenter { get; set; }

            FriendInviteView Parent { get; set; }

            FriendInviteElement Element { get; set; }

            /// <summary>
            /// A format string read by UpdateProgressBarText and passed to string.Format with Value
            /// and MaxValue.
            /// </summary>
            string ProgressBarString { get; }

            int Value { get; }

            int MaxValue { get; }

            void Init();

            void Deactivate();

            /// <summary>
            /// Receives the full friend list and must call Parent.ShowFriends with the subset to
            /// display, since that call builds the grid.
            /// </summary>
            void InitUsers(List<UserDetail> users);

            /// <summary>
            /// Receives the users handled by the last apply. It must hand the still-pending users
            /// back through Parent.UpdateUserAfterProcessed so the grid is rebuilt.
            /// </summary>
            void ProcessedUsers(List<UserDetail> users);

            /// <summary>
            /// Called by the view after any checkbox change and at the end of UpdateList, so button
            /// visibility follows mNBCHeckedFriends.
            /// </summary>
            void Update();

            void OnApplyClicked();
        }

        /// <summary>
        /// Inspector pair of a Text and a localization id. Init writes the localized string into
        /// the Text; mLocalizer is not read in this class.
        /// </summary>
        [System.Serializable]
        private class LocaleElement
        {
            [SerializeField]
            private Localizer mLocalizer;

            [SerializeField]
            private Text Element;

            [SerializeField]
            private string StringID;

            public void Init()
            {
                Element.text = LocalizationManager.GetLocal(StringID);
            }
        }

        /// <summary>
        /// Invite mode. Value counts friends accepted across all processing passes, and MaxValue
        /// counts the full list given to InitUsers.
        /// </summary>
        [System.Serializable]
        public class InviteFriend : IStrategy
        {
            [SerializeField]
            private GameObject mInviteTopImage;

            [SerializeField]
            private string mFriendInvitedLocale;

            [SerializeField]
            private Text mFriendInvited;

            [SerializeField]
            private GameObject mEnergyFade;

            [SerializeField]
            private GameObject mEnergyAnimated;

            [SerializeField]
            private ParticleSystem mParticle;

            [SerializeField]
            private Animation mEnergyAnimation;

            [SerializeField]
            private GraphicRaycaster mPopupRaycaster;

            [SerializeField]
            private GraphicRaycaster mScrollRaycaster;

            [SerializeField]
            private Text mSocialCoinGainText;

            [SerializeField]
            private GameObject mSocialCoinGainDisplay;

            [SerializeField]
            private GameObject mContinueButton;

            [SerializeField]
            private GameObject mInviteButton;

            [SerializeField]
            private GameObject mButtonSocialCoins;

            /// <summary>
            /// Assigned the very list passed to InitUsers, which ShowFriends then also stores as
            /// the view's mFriendList. Until UpdateUserAfterProcessed swaps in a new list, changes
            /// made to the view's list also change MaxValue.
            /// </summary>
            private List<UserDetail> mTotalFriends;

            /// <summary>
            /// Created only in Init, so Init must run before Value or ProcessedUsers, as Initialize
            /// ensures.
            /// </summary>
            private List<UserDetail> mAcceptedFriends;

            public FriendInvitePresenter Presenter { get; set; }

            public FriendInviteView Parent { get; set; }

            public FriendInviteElement Element { get; set; }

            public int Value
            {
                get
                {
                    // mAcceptedFriends only grows in ProcessedUsers, so this covers every batch.
                    return mAcceptedFriends.Count;
                }
            }

            public int MaxValue
            {
                get
                {
                    return mTotalFriends.Count;
                }
            }

            public string ProgressBarString
            {
                get
                {
                    return LocalizationManager.GetLocal(mFriendInvitedLocale);
                }
            }

            /// <summary>
            /// Starts the energy animation and particles and resets the accepted list, so a
            /// reopened popup counts from zero.
            /// </summary>
            public void Init()
            {
                mEnergyFade.SetActive(false);
                mEnergyAnimated.SetActive(true);
                mEnergyAnimation.Play(mEnergyAnimation.clip.name);
                mParticle.Play();
                mAcceptedFriends = new List<UserDetail>();
            }

            /// <summary>
            /// Runs on the mode that Initialize did not pick. It hides invite-only visuals and
            /// leaves the invite button shown, the continue button hidden, and the social-coin
            /// button hidden.
            /// </summary>
            public void Deactivate()
            {
                mEnergyFade.SetActive(false);
                mEnergyAnimated.SetActive(false);
                mEnergyAnimation.Stop(mEnergyAnimation.clip.name);
                mParticle.Stop();
                mInviteTopImage.SetActive(false);
                mInviteButton.SetActive(true);
                mContinueButton.SetActive(false);
                mButtonSocialCoins.SetActive(false);
            }

            /// <summary>
            /// Records newly accepted users, then passes every friend from the full list not yet
            /// accepted back to the view. With 5 friends in total and 2 accepted so far, the grid
            /// is rebuilt with the other 3.
            /// </summary>
            public void ProcessedUsers(List<UserDetail> users)
            {
                if (users.Count != 0)
                {
                    // Granted once per non-empty batch, however many of its users are new.
                    FriendAppInviteModel.ManageCashGain();
                }
                // Only users not yet in the list are added: the model reports every user invited
                // so far, or none after a cancel. Contains depends on UserDetail equality.
                foreach (UserDetail user in users)
                {
                    if (!mAcceptedFriends.Contains(user))
                    {
                        mAcceptedFriends.Add(user);
                    }
                }
                // Compared against the full list from InitUsers rather than the grid, so friends
                // removed from the grid for any other reason reappear if they were never accepted.
                List<UserDetail> needProcessingUsers = new List<UserDetail>();

                foreach (UserDetail user in mTotalFriends)
                {
                    if (!mAcceptedFriends.Contains(user))
                    {
                        needProcessingUsers.Add(user);
                    }
                }

                Parent.UpdateUserAfterProcessed(needProcessingUsers);
            }

            /// <summary>
            /// Gathers checked users through the mapping indices and raises OnUserProcessedClicked
            /// with them. Both raycasters are switched off first so the grid takes no input while a
            /// batch is pending; UpdateList or the empty-selection branch below turns them back on.
            /// With nothing checked, the button acts as continue and closes the popup.
            /// </summary>
            public void OnApplyClicked()
            {
                List<UserDetail> removeAfterOnApply = new List<UserDetail>();
                mPopupRaycaster.enabled = false;
                mScrollRaycaster.enabled = false;
                List<UserDetail> SelectedUsers = new List<UserDetail>();
                if (Parent.mNBCHeckedFriends > 0)
                {
                    foreach (KeyValuePair<String, FriendInviteView.MappingElement> itElem in Parent.mFacebookIdMapping)
                    {
                        if (itElem.Value.mChecked)
                        {
                            // After the duplicate cheat, mapping indices at or above
                            // mFriendListRealSize point at copies made by DuplicateUsers. These
                            // are never sent and are collected for removal instead.
                            if (!Parent.DuplicateCheatHasBeenUsed || itElem.Value.mIndex < Parent.mFriendListRealSize)
                            {
                                SelectedUsers.Add(Parent.mFriendList[itElem.Value.mIndex]);
                            }
                            else removeAfterOnApply.Add(Parent.mFriendList[itElem.Value.mIndex]);
                        }
                    }

                    // Removal waits until the mapping loop ends because removing earlier would
                    // shift the mFriendList indices that later mapping entries still point to.
                    foreach (var toRemove in removeAfterOnApply)
                    {
                        Parent.mFriendList.Remove(toRemove);
                    }

                    if (SelectedUsers.Count > 0)
                    {
                        // Raycasters stay disabled here; they are re-enabled when the processed
                        // batch comes back through UpdateUserAfterProcessed and UpdateList.
                        Parent.OnUserProcessedClicked.Invoke(SelectedUsers);
                    }
                    else
                    {
                        // Only copies were checked, so nothing is sent. Input is restored, and
                        // after the cheat UpdateList rebuilds the mapping over the shortened list.
                        mPopupRaycaster.enabled = true;
                        mScrollRaycaster.enabled = true;
                        if (Parent.DuplicateCheatHasBeenUsed)
                        {
                            Parent.UpdateList();
                        }
                    }
                }
                else
                {
                    this.Parent.OnCloseClicked();
                }
            }

            public void Update()
            {
                ChangeInviteButtonView();
            }

            /// <summary>
            /// Shows the coin-gain badge only when at least one friend is checked, no invite has
            /// been made today, and the cash resource has been learned in the first-time flow. The
            /// invite and continue buttons are mutually exclusive on whether the checked count is
            /// zero.
            /// </summary>
            public void ChangeInviteButtonView()
            {
                if (Parent.mNBCHeckedFriends > 0)
                {
                    if (!FriendAppInviteModel.HasAlreadyInvitedToday() && TaldavexSingleton.Context.CurrentUser.Get().GetFTUEData().ResourceCashLearned.Get())
                    {
                        // Builds the badge text from the configured invite gain; a gain of 10
                        // shows "+10".
                        mSocialCoinGainText.text = "+" + SwrveConfig.Get<SocialConfig>().CashGain_InviteFriend;
                        mSocialCoinGainDisplay.SetActive(true);
                    }
                    else
                    {
                        mSocialCoinGainDisplay.SetActive(false);
                    }
                }
                else
                {
                    mSocialCoinGainDisplay.SetActive(false);
                }

                mInviteButton.SetActive(Parent.mNBCHeckedFriends > 0);
                mContinueButton.SetActive(Parent.mNBCHeckedFriends == 0);
            }

            /// <summary>
            /// Keeps the full list as the MaxValue baseline, shows all of it, and sets the initial
            /// button state.
            /// </summary>
            public void InitUsers(List<UserDetail> users)
            {
                mTotalFriends = users;
                Parent.ShowFriends(users);
                ChangeInviteButtonView();
            }
        }

        /// <summary>
        /// Gift mode. Friends gifted within the configured SendFrequency hours count as already
        /// handled and are not shown. Value counts gifts sent this session, and MaxValue is the
        /// whole friend list.
        /// </summary>
        [System.Serializable]
        public class SendGift : IStrategy
        {
            [SerializeField]
            private UnityEngine.UI.Image mGiftTopImage;

            [SerializeField]
            private List<LocaleElement> mLocaleStrings;

            [SerializeField]
            private string mProgressBarFormatString;

            [SerializeField]
            private string mButtonAcceptlocale;

            [SerializeField]
            private GameObject mContinueButton;

            [SerializeField]
            private GameObject mInviteButton;

            [SerializeField]
            private Text mButtonText;

            [SerializeField]
            private List<GraphicRaycaster> mRayCasters = new List<GraphicRaycaster>();

            /// <summary>
            /// Holds friends gifted recently, filled in InitUsers, plus everyone gifted this
            /// session. Init creates it, so Init must run before InitUsers.
            /// </summary>
            private List<UserDetail> mAcceptedFriends;

            private List<UserDetail> mUserFriends;

            /// <summary>
            /// Sum of the sizes of the selections sent by OnApplyClicked since Init.
            /// </summary>
            private int mLastSessionInvite;

            public FriendInvitePresenter Presenter { get; set; }

            public FriendInviteView Parent { get; set; }

            public FriendInviteElement Element { get; set; }

            public string ProgressBarString
            {
                get
                {
                    return LocalizationManager.GetLocal(mProgressBarFormatString);
                }
            }

            public int Value
            {
                get
                {
                    return mLastSessionInvite;
                }
            }

            public int MaxValue
            {
                get
                {
                    return mUserFriends.Count;
                }
            }

            /// <summary>
            /// Localizes the inspector texts and button label and resets the session counters.
            /// </summary>
            public void Init()
            {
                foreach (LocaleElement locale in mLocaleStrings)
                {
                    locale.Init();
                }

                mButtonText.text = LocalizationManager.GetLocal(mButtonAcceptlocale);

                mAcceptedFriends = new List<UserDetail>();
                mLastSessionInvite = 0;
            }

            public void Deactivate()
            {
                mGiftTopImage.enabled = false;
            }

            /// <summary>
            /// Collects checked mapping entries whose id matches a user in the list given to
            /// InitUsers; ids with no match there are skipped. Unlike invite mode, the event is
            /// raised even when the selection is empty, and input is not disabled.
            /// </summary>
            public void OnApplyClicked()
            {
                List<UserDetail> newSelected = new List<UserDetail>();

                foreach (var usr in Parent.mFacebookIdMapping)
                {
                    UserDetail UsrToSend = mUserFriends.Find(usr_ => usr_.UserId.Equals(usr.Key));
                    if (usr.Value.mChecked && UsrToSend != null)
                        newSelected.Add(UsrToSend);
                }

                // Counted when the selection is sent, before any processed batch confirms it;
                // ProcessedUsers reads it to decide whether to close.
                mLastSessionInvite += newSelected.Count;
                Parent.OnUserProcessedClicked.Invoke(newSelected);
            }

            /// <summary>
            /// Splits friends by the time of their last gift, read as ticks into a DateTime. With a
            /// SendFrequency of 24, a friend last gifted 30 hours ago is shown, and one gifted 10
            /// hours ago goes straight to the accepted list. A friend with no saved data is logged
            /// and put in neither list, so it is not shown now but still counts in MaxValue.
            /// </summary>
            public void InitUsers(List<UserDetail> users)
            {
                SaveData.UserData UsrDat = TaldavexSingleton.Context.CurrentUser.Get();
                int sendFrequency = SwrveConfig.Get<FriendsGiftConfig>().SendFrequency;
                List<UserDetail> NeedInitUsers = new List<UserDetail>();
                mUserFriends = users;
                foreach (UserDetail elem in mUserFriends)
                {
                    SaveData.FriendData friendLastTimeGift = UsrDat.GetFriendData(elem.UserId);
                    if (friendLastTimeGift == null)
                    {
                        TaldavexSingleton.Context.Logger.Error("Can't find user friend with id: " + elem.UserId);
                    }
                    else if ((DateTime.Now - new DateTime(friendLastTimeGift.LastDayGiftSent.Get())).TotalHours > sendFrequency)
                    {
                        NeedInitUsers.Add(elem);
                    }
                    else
                    {
                        mAcceptedFriends.Add(elem);
                    }
                }
                // Runs before ShowFriends, so the bar animates with the view's current mInvited
                // and mTotalFriend.
                Parent.UpdateProgressBar();
                Parent.ShowFriends(NeedInitUsers);
            }

            /// <summary>
            /// Appends the batch to the accepted list, rebuilds the grid from the friends still
            /// pending, reports achievements for the batch size, and may close the popup.
            /// </summary>
            public void ProcessedUsers(List<UserDetail> users)
            {
                // Appended, so friends gifted earlier stay excluded for the
                // whole session.
                mAcceptedFriends.AddRange(users);
                List<UserDetail> needProcessingUsers = new List<UserDetail>();

                foreach (UserDetail user in mUserFriends)
                {
                    if (!mAcceptedFriends.Contains(user))
                    {
                        needProcessingUsers.Add(user);
                    }
                }

                Parent.UpdateUserAfterProcessed(needProcessingUsers);
                UpdateSendGiftAchievement(users.Count);
                // mTotalFriend is the number shown by the first ShowFriends. With 5 shown, sending
                // 5 closes the popup, sending 2 leaves it open with 3, and an apply that sent
                // nothing closes it.
                if (mLastSessionInvite >= Parent.mTotalFriend ||
                    mLastSessionInvite == 0)
                {
                    Parent.ClosePopup();
                }
            }

            /// <summary>
            /// Same exclusive button rule as invite mode, without the coin badge.
            /// </summary>
            public void Update()
            {
                mContinueButton.SetActive(Parent.mNBCHeckedFriends <= 0);
                mInviteButton.SetActive(Parent.mNBCHeckedFriends > 0);
            }

            /// <summary>
            /// Each of these achievement ids receives the same count, the number of users in the
            /// processed batch.
            /// </summary>
            private void UpdateSendGiftAchievement(int amount)
            {
                AchievementManager.ReportCountAchievementById("sendgifttoxfriendseasy", amount);
                AchievementManager.ReportCountAchievementById("sendgifttoxfriends_step2", amount);
                AchievementManager.ReportCountAchievementById("sendgifttoxfriendsmedium", amount);
            }
        }

        #endregion

        #region Constants

        /// <summary>
        /// Each coroutine step adds this fraction of the target value, so climbing from an empty
        /// bar takes 12 steps, the twelfth clamped to the target.
        /// </summary>
        private const float ProgressBarFillSpeed = 0.09f;

        #endregion

        #region Inspector

        /// <summary>
        /// Template cloned by CreateElement. Its rect width and height define the grid cell size in
        /// every layout calculation.
        /// </summary>
        [Header("Elements")]
        [SerializeField]
        private GameObject mFriendInviteElement;

        /// <summary>
        /// Parent of the pooled elements. Its local y position is the scroll offset that
        /// RepositionRow turns into a row number.
        /// </summary>
        [SerializeField]
        private GameObject mContainer;

        [SerializeField]
        private GameObject mScrollView;

        /// <summary>
        /// The controller writes the fill; the Image below is only read to know the current fill.
        /// </summary>
        [SerializeField]
        private SimpleProgressBar mProgressBarController;

        [SerializeField]
        private Image mProgressBar;

        [SerializeField]
        private Texture mDefaultTexture;

        /// <summary>
        /// Which of these two texts is enabled stores the select-all/none toggle state: the "none"
        /// text showing means everyone is checked.
        /// </summary>
        [SerializeField]
        private Text mSelectAll;

        [SerializeField]
        private Text mSelectNone;

        [SerializeField]
        private string mFriendInvitedLocale;

        [SerializeField]
        private Text mFriendInvited;

        [SerializeField]
        private GameObject mScrollViewBackground;

        [SerializeField]
        private GameObject mBackground;

        /// <summary>
        /// Both raycasters are switched off while an invite batch is pending and switched back on
        /// by UpdateList.
        /// </summary>
        [SerializeField]
        private GraphicRaycaster mPopupRaycaster;

        [SerializeField]
        private GraphicRaycaster mScrollRaycaster;

        /// <summary>
        /// Both modes are configured in the inspector; Initialize picks one and deactivates the
        /// other.
        /// </summary>
        [SerializeField]
        private SendGift mSendGifts;

        [SerializeField]
        private InviteFriend mInviteFriends;

        #endregion
        #region Attributes

        /// <summary>
        /// Position of a user in mFriendList plus the user's check flag. It starts checked, so
        /// every rebuilt list opens with everyone selected.
        /// </summary>
        public class MappingElement
        {
            public int mIndex;
            public bool mChecked = true;

            public MappingElement(int index)
            {
                mIndex = index;
            }
        }
        
        /// <summary>
        /// Keyed by UserId and rebuilt by RefreshMapping whenever mFriendList changes. Users
        /// sharing an id collapse to a single entry that holds the last index.
        /// </summary>
        private Dictionary<string, MappingElement> mFacebookIdMapping = new Dictionary<string, MappingElement>();
        /// <summary>
        /// Users currently in the grid. Indices here match MappingElement.mIndex and the index math
        /// in MoveRow.
        /// </summary>
        private List<UserDetail> mFriendList = new List<UserDetail>();
        /// <summary>
        /// Progress denominator, set from the first list given to ShowFriends and raised by the
        /// duplicate cheat. It is a float so mInvited / mTotalFriend yields a fraction.
        /// </summary>
        private float mTotalFriend = 200;
        /// <summary>
        /// Set in UpdateList as total minus remaining: with 10 total and 7 still listed it is 3,
        /// giving a fill of 0.3.
        /// </summary>
        private float mInvited;
        /// <summary>
        /// CreateElement makes at most mNbVisibleRows * mUserPerRow elements, which is the whole
        /// recycled pool.
        /// </summary>
        private int mNbVisibleRows = 20; // Set a default Value! Changed during the code.
        private int mUserPerRow = 4; // Set a default Value! Changed during the code.
        /// <summary>
        /// Recomputed in ShowFriends as half the template width. MoveRow adds it to an element's x
        /// position so integer division lands on the element's column.
        /// </summary>
        private int mElementHalfWidth = 100;
        private int mLeftOffset = 20;
        /// <summary>
        /// Rows of slack above and below the viewport before an element is recycled;
        /// DetectNbVisibleLine adds twice this to the pool height.
        /// </summary>
        private int mLineChangeOffset = 3;
        /// <summary>
        /// Container row seen by the last RepositionRow. MoveRow uses it before it is updated, and
        /// ReloadElements resets it to 0.
        /// </summary>
        private int mLastRow = 0;
        /// <summary>
        /// List size at the last ShowFriends, before any cheat copies were appended.
        /// </summary>
        private int mFriendListRealSize;

        /// <summary>
        /// Makes only the first ShowFriends set mTotalFriend, so later calls keep the original
        /// denominator.
        /// </summary>
        private bool firstinit = true;
        private bool DuplicateCheatHasBeenUsed = false;

        /// <summary>
        /// Running count of checked users. InitNBCheckedFriends, ToggleAllUsers and UpdateCheckBox
        /// keep it in step with the mapping, and the strategies read it for button state.
        /// </summary>
        private int mNBCHeckedFriends;

        private IStrategy mSelected;

        private ImageLoader mImageLoader;
        private ScrollingUserImageCallback mImageDownloadCallback;

        /// <summary>
        /// Pooled elements and their GameObjects, filled together by CreateElement; the cheat
        /// destroys the pool through the second list.
        /// </summary>
        private List<FriendInviteElement> mElements = new List<FriendInviteElement>();
        private List<GameObject> mInviteGameobjects = new List<GameObject>();

        /// <summary>
        /// Starts with an empty handler, so Invoke works even when nothing has subscribed.
        /// </summary>
        public event Action<List<UserDetail>> OnUserProcessedClicked = (a) =>
            {
            };

        #endregion
        #region Properties

        public override string SortingLayerName
        {
            get
            {
                return "GUI";
            }
        }

        /// <summary>
        /// Null if the base view's presenter is not a FriendInvitePresenter.
        /// </summary>
        private FriendInvitePresenter Presenter
        {
            get
            {
                return mPresenter as FriendInvitePresenter;
            }
        }

        public IStrategy Selected
        {
            get
            {
                return mSelected;
            }
        }

        #endregion
        /// <summary>
        /// Must run before InitFriends. It creates the image loader on the Facebook profile-image
        /// cache, picks and wires the strategy, and gives the scroll canvas this view's "GUI"
        /// sorting layer.
        /// </summary>
        public void Initialize(FriendInviteType type = FriendInviteType.Invite)
        {
            mImageLoader = new ImageLoader(SocialController.GetProfileImagesCache(SocialNetwork.Facebook));
            mImageDownloadCallback = new ScrollingUserImageCallback(UpdatePicture);
            switch (type)
            {
                case FriendInviteType.Invite:
                    mSelected = mInviteFriends;
                    mSendGifts.Deactivate();
                    break;
                case FriendInviteType.SendGift:
                    mSelected = mSendGifts;
                    mInviteFriends.Deactivate();
                    break;
            }
            mSelected.Element = null;
            mSelected.Parent = this;
            mSelected.Presenter = Presenter;
            mSelected.Init();
            mScrollRaycaster.GetComponent<Canvas>().sortingLayerName = this.SortingLayerName;
        }

        /// <summary>
        /// Registers a debug action, removed in OnDisable, that appends copies of every listed
        /// friend and rebuilds the pool from scratch. It runs only while logged in to Facebook.
        /// </summary>
        public void OnEnable()
        {
            CheatMenu.AddAction("fiDuplicateFriends", "Duplicate Friends", KeyCode.D, () =>
            {
                /*
                    FEATURE DESCRIPTION:
                    This cheat allow dev and QA to duplicate already list Facebook friends.
                     */
                if (SocialController.IsLoggedIn(SocialNetwork.Facebook))
                {
                    DuplicateCheatHasBeenUsed = true;
                    mElements.Clear();
                    foreach (GameObject game in mInviteGameobjects)
                    {
                        Destroy(game);
                    }
                    mInviteGameobjects.Clear();
                    mFacebookIdMapping.Clear();
                    // Added before duplicating, so with one copy per user the total grows by
                    // exactly the number of copies: 10 friends give a total of 20.
                    mTotalFriend += mFriendList.Count;
                    // mIteration is static, so id suffixes keep changing across repeated uses and
                    // across instances.
                    DuplicateUsers(1, mIteration);
                    ++mIteration;
                    ResizeContainer();
                    UpdateProgressBarText();
                    UpdateProgressBar();
                    RefreshMapping();
                    InitNBCheckedFriends();
                    CreateElement();
                }
            });
        }

        public void OnDisable()
        {
            CheatMenu.RemoveItem("fiDuplicateFriends");
        }

        private static int mIteration = 0;

        /// <summary>
        /// Button entry point; the selected strategy decides what apply does.
        /// </summary>
        public void OnApplyClicked()
        {
            mSelected.OnApplyClicked();
        }

        /// <summary>
        /// One shared loader callback for every picture. OnPrepare maps a URL to its user; a
        /// success for a known URL goes to UpdatePicture, and a failure is only logged, leaving the
        /// default texture. If two users share a URL, only the last one prepared receives the
        /// texture.
        /// </summary>
        private class ScrollingUserImageCallback : AbstractImageLoaderCallback
        {
            private Dictionary<string, UserDetail> mUserDetailUrl = new Dictionary<string, UserDetail>();

            private Action<UserDetail, Texture2D> mCallback = (a, b) =>
                {
                };

            public ScrollingUserImageCallback(Action<UserDetail, Texture2D> callback)
            {
                mCallback = callback;
            }

            public void OnPrepare(string url, UserDetail user)
            {
                mUserDetailUrl[url] = user;
            }

            public override void OnSuccess(string url, Texture2D texture)
            {
                if (mUserDetailUrl.ContainsKey(url))
                {
                    mCallback(mUserDetailUrl[url], texture);
                }
            }

            public override void OnFailure(string url, string error)
            {
                Debug.Log(error);
            }
        }

        /// <summary>
        /// The URL is mapped before the load starts, so the callback can resolve the user even if
        /// the loader reports success straight away.
        /// </summary>
        private void LoadImage(UserDetail user)
        {
            // Init the callback and do all the stuffs.
            mImageDownloadCallback.OnPrepare(user.PictureUrl, user);
            // Load Image in async way with the good file cache system.
            mImageLoader.LoadAsync(user.PictureUrl, mImageDownloadCallback);
        }

        /// <summary>
        /// Reassigns mapping indices to the current list order and checks everyone;
        /// InitNBCheckedFriends must follow to keep the count in step.
        /// </summary>
        private void RefreshMapping()
        {
            int i = 0;
            mFacebookIdMapping.Clear();
            foreach (var itusr in mFriendList)
            {
                mFacebookIdMapping[itusr.UserId] = new MappingElement(i);
                mFacebookIdMapping[itusr.UserId].mChecked = true;
                i++;
            }
        }

        /// <summary>
        /// Matches RefreshMapping, which leaves every user checked.
        /// </summary>
        private void InitNBCheckedFriends()
        {
            mNBCHeckedFriends = mFriendList.Count;
        }

        /// <summary>
        /// Moves the row.
        /// </summary>
        /// <param name="Up">Row Down, Or Row Up.</param>
        /// <param name="factor">Factor.</param>
        private void MoveRow(bool Up, int factor)
        {
            if (Up)
            {
                float addedOffset = -(mLastRow - mLineChangeOffset) * mFriendInviteElement.transform.GetComponent<RectTransform>().rect.height * ((RectTransform)mFriendInviteElement.transform).localScale.y;
                foreach (var it in mElements)
                {
                    if (it.transform.localPosition.y > addedOffset)
                    {
                        bool foundAvailableOffset = false;
                        int factorCopy = factor;
                        while (!foundAvailableOffset && factorCopy > 1)
                        {
                            // Accepts a factor only if the moved element would still lie above the
                            // container's bottom edge.
                            if (it.transform.localPosition.y - factorCopy * mNbVisibleRows * mFriendInviteElement.transform.GetComponent<RectTransform>().rect.height > -mContainer.transform.GetComponent<RectTransform>().rect.height)
                            {
                                foundAvailableOffset = true;
                            }
                            else
                            {
                                factorCopy--;
                            }
                        }
                        if (it.transform.localPosition.y - factorCopy * mNbVisibleRows * mFriendInviteElement.transform.GetComponent<RectTransform>().rect.height > -mContainer.transform.GetComponent<RectTransform>().rect.height)
                        {
                            float newPosition = it.transform.localPosition.y - factorCopy * mNbVisibleRows * mFriendInviteElement.transform.GetComponent<RectTransform>().rect.height;
                            // Converts the new y into the first index of its row. With cell height
                            // 100, a 10-row pool and 4 per row, an element at y 0 moves to -1000,
                            // which is row 10, starting at index 40; column 2 gives index 42.
                            newPosition = -newPosition / mFriendInviteElement.transform.GetComponent<RectTransform>().rect.height * mUserPerRow;
                            // Position on the line horizontal.
                            int newPositionHorizontal = (int)((mElementHalfWidth + it.transform.localPosition.x) / (mFriendInviteElement.transform.GetComponent<RectTransform>().rect.width * it.transform.localScale.x));
                            newPosition += newPositionHorizontal;
                            // Rounds the float to the nearest whole index.
                            int ind = Mathf.RoundToInt(newPosition);
                            // Slots beyond the end of the list keep their element unchanged.
                            if (ind >= mFriendList.Count)
                                continue;
                            // Moves all but one pool height here; UpdateElement applies the last
                            // one, so the total move is factorCopy pool heights.
                            it.transform.localPosition -= new Vector3(0, (factorCopy - 1) * mNbVisibleRows * mFriendInviteElement.transform.GetComponent<RectTransform>().rect.height, 0);
                            UpdateElement(ind, it, false);
                        }
                    }
                }
            }
            else
            {
                // Mirror of the upward case: elements more than mLineChangeOffset rows below the
                // previous row are moved back toward the top, but never above y 0.
                float removedOffset = -(mLastRow + mLineChangeOffset) * mFriendInviteElement.transform.GetComponent<RectTransform>().rect.height * ((RectTransform)mFriendInviteElement.transform).localScale.y;
                foreach (var it in mElements)
                {
                    if (it.transform.localPosition.y < removedOffset)
                    {
                        bool foundAvailableOffset = false;
                        int factorCopy = factor;
                        while (!foundAvailableOffset && factorCopy > 1)
                        {
                            if (it.transform.localPosition.y + factorCopy * mNbVisibleRows * mFriendInviteElement.transform.GetComponent<RectTransform>().rect.height <= 0)
                            {
                                foundAvailableOffset = true;
                            }
                            else
                            {
                                factorCopy--;
                            }
                        }
                        if (it.transform.localPosition.y + factorCopy * mNbVisibleRows * mFriendInviteElement.transform.GetComponent<RectTransform>().rect.height <= 0)
                        {
                            float newPosition = it.transform.localPosition.y + factorCopy * mNbVisibleRows * mFriendInviteElement.transform.GetComponent<RectTransform>().rect.height;
                            // Truncates to a whole row start before adding the column, where the
                            // upward branch rounds the sum instead.
                            newPosition = (int)(-newPosition / mFriendInviteElement.transform.GetComponent<RectTransform>().rect.height * mUserPerRow);
                            // Position on the line horizontal.
                            int newPositionHorizontal = (int)((mElementHalfWidth + it.transform.localPosition.x) / (mFriendInviteElement.transform.GetComponent<RectTransform>().rect.width * it.transform.localScale.x));
                            newPosition += newPositionHorizontal;
                            int ind = (int)newPosition;
                            if (ind >= mFriendList.Count)
                                continue;
                            // As above, the final pool height is added inside UpdateElement,
                            // through its positif argument.
                            it.transform.localPosition += new Vector3(0, (factorCopy - 1) * mNbVisibleRows * mFriendInviteElement.transform.GetComponent<RectTransform>().rect.height, 0);
                            UpdateElement(ind, it, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebinds a pooled element to list index id: name, check state from the mapping, default
        /// texture, and a picture load when logged in and not a silhouette. It then shifts the
        /// element one pool height, up when positif is true and down otherwise. If the user's id is
        /// not in the mapping, neither the data nor that shift is applied.
        /// </summary>
        private void UpdateElement(int id, FriendInviteElement item, bool positif)
        {
            if (mFacebookIdMapping.ContainsKey(mFriendList[id].UserId))
            {
                string fbId = mFriendList[id].UserId;
                item.mFacebookId = fbId;
                item.SetText(mFriendList[id].FirstName + " " + mFriendList[id].LastName);
                item.mCheckBox.isOn = mFacebookIdMapping[fbId].mChecked;
                item.mFPicture.texture = mDefaultTexture;
                if (SocialController.IsLoggedIn(SocialNetwork.Facebook) && !mFriendList[id].IsSilhouhette)
                {
                    LoadImage(mFriendList[id]);
                }
                if (positif)
                {
                    item.transform.localPosition = new Vector3(item.transform.localPosition.x, item.transform.localPosition.y + (mNbVisibleRows) * mFriendInviteElement.transform.GetComponent<RectTransform>().rect.height, item.transform.localPosition.z);
                }
                else
                {
                    item.transform.localPosition = new Vector3(item.transform.localPosition.x, item.transform.localPosition.y - (mNbVisibleRows) * mFriendInviteElement.transform.GetComponent<RectTransform>().rect.height, item.transform.localPosition.z);
                }
            }
        }

        /// <summary>
        /// Puts the toggle into the everyone-checked state, matching the ToggleAllUsers(true) call
        /// that follows it in UpdateList.
        /// </summary>
        private void ResetSelectNone()
        {
            mSelectAll.enabled = false;
            mSelectNone.enabled = true;
        }

        /// <summary>
        /// Flips between select-all and select-none; when the "all" text is showing, everyone
        /// becomes checked.
        /// </summary>
        public void OnSelectNoneClicked()
        {
            if (mSelectAll.enabled == true)
            {
                mSelectAll.enabled = false;
                mSelectNone.enabled = true;
                ToggleAllUsers(true);
            }
            else
            {
                mSelectAll.enabled = true;
                mSelectNone.enabled = false;
                ToggleAllUsers(false);
            }
        }

        /// <summary>
        /// Sets every mapping flag and every pooled checkbox. The count becomes the mapping size,
        /// not the list size, which differs only when users share an id.
        /// </summary>
        private void ToggleAllUsers(bool val)
        {
            foreach (var itElem in mFacebookIdMapping)
            {
                itElem.Value.mChecked = val;
            }
            foreach (var it in mElements)
            {
                it.mCheckBox.isOn = val;
            }
            if (val)
            {
                mNBCHeckedFriends = mFacebookIdMapping.Count;
            }
            else
            {
                mNBCHeckedFriends = 0;
            }
        }

        /// <summary>
        /// Runs every frame, so drag and inertial scrolling both recycle rows even without a
        /// scrollbar event.
        /// </summary>
        private void Update()
        {
            RepositionRow();
        }

        /// <summary>
        /// Matches by id across the pool, so a picture that arrives after its element was rebound
        /// to another user is ignored.
        /// </summary>
        private void UpdatePicture(UserDetail user, Texture2D picture)
        {
            foreach (var it in mElements)
            {
                var elem = it.GetComponent<FriendInviteElement>();
                if (elem.mFacebookId == user.UserId)
                {
                    elem.mFPicture.texture = picture;
                }
            }
        }

        /// <summary>
        /// Rebuilds the grid after mFriendList changes. RemoveUnusedElement runs before
        /// ReloadElements because the reload indexes the list by pool position. RefreshMapping runs
        /// before ToggleAllUsers so the checked count matches the new list, and the raycasters
        /// switched off by an invite apply come back on.
        /// </summary>
        public void UpdateList()
        {
            mNBCHeckedFriends = 0;
            RemoveUnusedElement();
            RefreshMapping();
            ResizeContainer();
            mInvited = mTotalFriend - mFriendList.Count;
            ReloadElements();
            ResetSelectNone();
            ToggleAllUsers(true);
            UpdateProgressBarText();
            UpdateProgressBar();
            mPopupRaycaster.enabled = true;
            mScrollRaycaster.enabled = true;
            Selected.Update();
        }

        /// <summary>
        /// Replaces the list reference, without copying it, and rebuilds everything from it.
        /// </summary>
        public void UpdateUserAfterProcessed(List<UserDetail> users)
        {
            mFriendList = users;
            UpdateList();
        }

        /// <summary>
        /// Scrolls back to the top by putting the container's world y at 0 and sizes its height to
        /// the list.
        /// </summary>
        private void ResizeContainer()
        {
            RectTransform rect = (RectTransform)mContainer.transform;
            rect.position = new Vector3(rect.position.x, 0, rect.position.z);
            Rect gobRect = mFriendInviteElement.GetComponent<RectTransform>().rect;
            // A partial last row is rounded up. With 10 users at 4 per row, the height is
            // 3 rows.
            rect.sizeDelta = new Vector2(rect.rect.width, (mFriendList.Count + mUserPerRow - 1) / mUserPerRow * gobRect.height);
        }

        /// <summary>
        /// With Value 3 and MaxValue 10, the strategy's format string gets 3 in {0} and 10 in {1}.
        /// </summary>
        private void UpdateProgressBarText()
        {
            string text = mSelected.ProgressBarString;
            text = string.Format(text, mSelected.Value, mSelected.MaxValue);
            mFriendInvited.text = text;
        }

        /// <summary>
        /// Returns each pooled element to its original grid slot and binds slot i to list index i,
        /// matching the scroll reset and mLastRow = 0. Check states are left to the
        /// ToggleAllUsers(true) call that UpdateList makes afterward.
        /// </summary>
        private void ReloadElements()
        {
            // Reload
            mLastRow = 0;
            for (int i = 0; i < mElements.Count; i++)
            {
                FriendInviteElement elem = mElements[i].GetComponent<FriendInviteElement>();
                elem.transform.localPosition = elem.mInitialPosition;
                elem.SetText(mFriendList[i].FirstName + " " + mFriendList[i].LastName);
                elem.mFacebookId = mFriendList[i].UserId;
                elem.mFPicture.texture = mDefaultTexture;
                if (!mFriendList[i].IsSilhouhette)
                {
                    LoadImage(mFriendList[i]);
                }
            }
        }

        /// <summary>
        /// The pool only shrinks here: with 40 elements and 25 users, elements 25 to 39 are
        /// destroyed and the list is trimmed to 25.
        /// </summary>
        private void RemoveUnusedElement()
        {
            if (mElements.Count > mFriendList.Count)
            {
                for (int i = mFriendList.Count; i < mElements.Count; i++)
                {
                    Destroy(mElements[i].gameObject);
                }
                mElements = mElements.GetRange(0, mFriendList.Count);
            }
        }

        /// <summary>
        /// Converts the container offset into a whole row number. Large jumps move several pool
        /// heights at once: with a 16-row pool, a jump of 40 rows gives factor 1 + 40 / 16 = 3.
        /// </summary>
        private void RepositionRow()
        {
            int currentRow = (int)(mContainer.transform.localPosition.y / mFriendInviteElement.transform.GetComponent<RectTransform>().rect.height);
            int diff = Math.Abs(currentRow - mLastRow);
            int factor = 1 + diff / mNbVisibleRows;
            if (currentRow > mLastRow)
            {
                MoveRow(true, factor);
            }
            else if (currentRow < mLastRow)
            {
                MoveRow(false, factor);
            }
            mLastRow = currentRow;
        }

        /// <summary>
        /// Called with a user id and the new check state. An unknown id leaves the flags and count
        /// alone, but the strategy still refreshes its buttons.
        /// </summary>
        public void UpdateCheckBox(string facebookId, bool val)
        {
            if (mFacebookIdMapping.ContainsKey(facebookId))
            {
                mFacebookIdMapping[facebookId].mChecked = val;

                if (val)
                {
                    mNBCHeckedFriends++;
                }
                else
                {
                    mNBCHeckedFriends--;
                }
            }
            Selected.Update();
        }

        /// <summary>
        /// An empty total shows a full bar instead of dividing by zero.
        /// </summary>
        public void UpdateProgressBar()
        {
            if (mTotalFriend == 0)
            {
                StartCoroutine(ProgressBar(1));
            }
            else
            {
                StartCoroutine(ProgressBar(mInvited / mTotalFriend));
            }
        }

        /// <summary>
        /// Steps the fill toward the target by a rate proportional to the target, clamping any
        /// overshoot. A fill already above the target, or a target of 0, is clamped straight to the
        /// target on the first step.
        /// </summary>
        private IEnumerator ProgressBar(float val)
        {
            float fillRate = ProgressBarFillSpeed * val;
            while (mProgressBar.fillAmount != val)
            {
                float newVal = mProgressBar.fillAmount + fillRate;
                if (newVal > val)
                {
                    mProgressBarController.UpdateFillValue(val);
                }
                else
                {
                    mProgressBarController.UpdateFillValue(newVal);
                }
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// The exact ends, 0 and 1, are ignored; inside that range rows are recycled at once
        /// instead of waiting for the next frame.
        /// </summary>
        public void ScrollBarValueChanged(float val)
        {
            if (val > 0.0f && val < 1.0f)
            {
                RepositionRow();
            }
        }

        /// <summary>
        /// Hides the scroll parts before asking the presenter to close.
        /// </summary>
        public void ClosePopup()
        {
            mScrollViewBackground.SetActive(false);
            mScrollView.SetActive(false);
            Presenter.Close();
        }

        public void OnCloseClicked()
        {
            ClosePopup();
        }

        /// <summary>
        /// Appends val copies of every current user. The snapshot in tmp is needed because adding
        /// to mFriendList while enumerating it would throw.
        /// </summary>
        private void DuplicateUsers(int val, int iteration)
        {
            List<UserDetail> tmp = new List<UserDetail>();
            foreach (var itusr in mFriendList)
            {
                tmp.Add(itusr);
            }
            for (int i = 0; i < val; i++)
            {
                foreach (var itusr in tmp)
                {
                    var usr = new UserDetail();
                    usr.FirstName = itusr.FirstName;
                    usr.LastName = itusr.LastName;
                    usr.PictureUrl = itusr.PictureUrl;
                    // With val 1, the suffix is iteration times the snapshot size: on the first
                    // use with 10 friends, id "abc" becomes "abc0"; on the second, with 20 listed,
                    // it becomes "abc20".
                    usr.UserId = itusr.UserId + (i + iteration * tmp.Count).ToString();
                    usr.Network = itusr.Network;
                    usr.IsSilhouhette = itusr.IsSilhouhette;
                    usr.Gender = itusr.Gender;
                    usr.Birthday = itusr.Birthday;
                    usr.mNetworkImpl = itusr.mNetworkImpl;
                    mFriendList.Add(usr);
                }
            }
        }

        /// <summary>
        /// Rows that fit the viewport plus padding on both sides: an 800-high view with 100-high
        /// cells and an offset of 3 gives 8 + 6 = 14.
        /// </summary>
        private void DetectNbVisibleLine()
        {
            mNbVisibleRows = (int)(mScrollView.transform.GetComponent<RectTransform>().rect.height / mFriendInviteElement.transform.GetComponent<RectTransform>().rect.height);
            mNbVisibleRows += 2 * mLineChangeOffset;
        }

        /// <summary>
        /// Whole cells that fit across: an 850-wide view with 200-wide cells gives 4.
        /// </summary>
        private void DetectNbUserPerRow()
        {
            mUserPerRow = (int)(mScrollView.transform.GetComponent<RectTransform>().rect.width / mFriendInviteElement.transform.GetComponent<RectTransform>().rect.width);
        }

        /// <summary>
        /// Clones the template for the first rows * per-row users, at most, wires each Toggle to
        /// its element's handler, binds the data, and lays the elements out row by row. The
        /// container height then covers the whole list, so the scrollbar spans every user, not just
        /// the pool.
        /// </summary>
        public void CreateElement()
        {
            var rect = mContainer.transform.GetComponent<RectTransform>();
            Rect gobRect = mFriendInviteElement.GetComponent<RectTransform>().rect;
            if (mFriendInviteElement != null)
            {
                for (int i = 0; i < mNbVisibleRows * mUserPerRow; ++i)
                {
                    if (i < mFriendList.Count)
                    {
                        GameObject newObj = Instantiate(mFriendInviteElement, Vector3.zero, Quaternion.identity) as GameObject;
                        var element = newObj.GetComponent<FriendInviteElement>();
                        newObj.GetComponent<Toggle>().onValueChanged.AddListener(element.OnValueChanged);
                        newObj.SetActive(true);
                        newObj.transform.SetParent(mContainer.transform);
                        newObj.transform.localScale = Vector3.one;
                        element.SetText(mFriendList[i].FirstName + " " + mFriendList[i].LastName);
                        element.mFPicture.texture = mDefaultTexture;
                        element.mFacebookId = mFriendList[i].UserId;
                        mElements.Add(element);
                        mInviteGameobjects.Add(newObj);
                        if (SocialController.IsLoggedIn(SocialNetwork.Facebook) && !mFriendList[i].IsSilhouhette)
                        {
                            LoadImage(mFriendList[i]);
                        }
                        // The element's count minus one gives its grid slot: the sixth element
                        // lands in column 1, row 1, at x = width + mLeftOffset and y = -height.
                        newObj.transform.localPosition = new Vector3((mElements.Count - 1) % mUserPerRow * gobRect.width * newObj.transform.localScale.x + mLeftOffset, -((mElements.Count - 1) / mUserPerRow * gobRect.height), 0);
                        element.mInitialPosition = newObj.transform.localPosition;
                    }
                }
            }
            // Set element size.
            rect.sizeDelta = new Vector2(rect.rect.width, (mFriendList.Count + mUserPerRow - 1) / mUserPerRow * gobRect.height);
        }

        /// <summary>
        /// Shows the scroll view only once the open transition has finished.
        /// </summary>
        public override void OnOpenCompleted()
        {
            base.OnOpenCompleted();
            if (mBackground != null)
            {
                mBackground.SetActive(false);
            }
            mScrollViewBackground.SetActive(true);
            mScrollView.SetActive(true);
        }

        /// <summary>
        /// Entry point for the friend list; Initialize must already have chosen mSelected.
        /// </summary>
        public void InitFriends(List<UserDetail> users)
        {
            mSelected.InitUsers(users);
        }

        /// <summary>
        /// Measures the grid from the template and viewport rects, stores the list by reference,
        /// records the progress baseline, and builds the mapping, checked count and element pool.
        /// The first call also fixes mTotalFriend to this list's size.
        /// </summary>
        public void ShowFriends(List<UserDetail> users)
        {
            mElementHalfWidth = (int)(mFriendInviteElement.transform.GetComponent<RectTransform>().rect.width * 0.5f);

            if (firstinit)
            {
                mTotalFriend = users.Count;
            }
            // Set Member Value
            DetectNbVisibleLine();
            DetectNbUserPerRow();
            // Init Usr List.
            mFriendList = users;

            if (firstinit)
            {
                mTotalFriend = mFriendList.Count;
            }

            UpdateProgressBarText();
            // Indices at or above this value belong to copies added later by the duplicate cheat,
            // which InviteFriend.OnApplyClicked keeps from being sent.
            mFriendListRealSize = mFriendList.Count;
            firstinit = false;
            RefreshMapping();
            InitNBCheckedFriends();
            CreateElement();
        }
    }
}
