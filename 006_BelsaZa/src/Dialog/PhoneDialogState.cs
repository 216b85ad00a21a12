/*
 * Runs a phone-call dialog screen. On entry it fades to black and sets up the caller's face, body,
 * name and time, plus the left character. A coroutine then plays a ringtone and waits until
 * OnClick clears waitForClick, after which it fades back in and hands over to the base state. Each
 * later line comes through OnUpdateDialog, which takes a bubble from a six-item pool, pushes it
 * onto the scrolling list and frees any bubble the list hands back. Update advances on clicks only
 * while Running, and OnLeave clears the list and disposes the pool under another fade.
 */
using Access.Interop.Native;
using System;
using System.Collections;
using ArticyEngine;
using ArticyEngine.Structures;
using BelsaZa;
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Taldavex.Promise;
using Texture = UnityEngine.Texture;

namespace Dialog
{
    /// <summary>
    /// The class is its own pool owner so the bubble pool built on entry can report freed objects
    /// to it, though NotifyObjectFreed does nothing with them.
    /// </summary>
    public class PhoneDialogState : DialogState, IObjectPoolOwner
    {
#pragma warning disable 649
        [UnityEngine.SerializeField]
        protected GameObject    _newCallBanner;
        [UnityEngine.SerializeField]
        protected GameObject    _callerMask;
        [UnityEngine.SerializeField]
        protected GameObject    _callerOverlay;
        [UnityEngine.SerializeField]
        protected RawImage      _callerFace;
        [UnityEngine.SerializeField]
        protected RawImage      _callerBody;
        [UnityEngine.SerializeField]
        protected Text          _callerName;

        [UnityEngine.SerializeField]
        protected ObjectPoolItem        _bubblePrefab;
        [UnityEngine.SerializeField]
        protected VisualScrollingList   _bubbleList;
        [UnityEngine.SerializeField]
        private GameObject mTutorialHandContainer;
#pragma warning restore 649

        /// <summary>
        /// Created only inside the OnEnter fade callback, so OnUpdateDialog and OnLeave depend on
        /// that callback having already run.
        /// </summary>
        protected ObjectPool _bubblePool;
        /// <summary>
        /// Checked in Update: while it is non-null, a click kills it without completing it instead
        /// of advancing the dialog.
        /// </summary>
        protected Tween currentTween;
        
        /// <summary>
        /// Fallback texture names chosen by GetGenericTexture from the character's sex: the AV pair
        /// is used for bubble avatars, the CH pair for the caller's face and body.
        /// </summary>
        protected string mDefaultMaleAV = "av_man_generic";
        protected string mDefaultFemaleAV = "av_woman_generic";
        protected string mDefaultMaleCH = "ch_man_generic";
        protected string mDefaultFemaleCH = "ch_woman_generic";
        /// <summary>
        /// Played when the call appears and stopped with StopAllOfSound once the call is answered.
        /// </summary>
        protected string _incomingSoundName = "Dial_Ringtone";
        
        /// <summary>
        /// True from the start of OnEnter while entering or running; OnLeave sets Leaving, which
        /// makes it false.
        /// </summary>
        public bool isActiveState => currentState == State.Entering || currentState == State.Running;
        
        /// <summary>
        /// Set in OnInit and cleared in OnDestroy, so Instance is null before init and after
        /// destruction, and a second initialised instance replaces the first.
        /// </summary>
        private static PhoneDialogState _instance;
        public static PhoneDialogState Instance => _instance;

        public PhoneDialogState() : base()
        {
        }

        public override void OnInit()
        {
            base.OnInit();
            _instance = this;
        }

        public void OnDestroy()
        {
            _instance = null;
        }

        /// <summary>
        /// Entering is set at once, but all setup runs inside the fade-to-black callback so the
        /// swap happens on a dark screen; base.OnEnter is deferred until the call is answered in
        /// OnEnterEnum.
        /// </summary>
        public override void OnEnter()
        {
            currentState = State.Entering;

            if (FlowToolUtils.IsFlowTool)
            {
                DialogController.Instance.ResetFlowToolLabels();
            }

            MonoSingletonPrefab<FadeController>.Instance.FadeToBlack(MonoSingletonPrefab<DialogSettings>.Instance.fadeTime,
                () => {

                    Texture2D genericAV = null;
                    string speakerName = DialogController.Instance.currentSpeaker;
                    string localizedName = DialogController.Instance.CurrentSpeakerLocalizedName;
                    // Name, localized name and reference start as the current speaker's and are
                    // replaced below only when that speaker is in dexterNames.
                    Reference characterRef = DialogController.Instance.DialogContentList[DialogController.GlobalIndex].Speaker.Ref;

                    // Determine which character name to use... This is for when Dexter is the Speaker and we need to find out from the next subdialog who the listener would be
                    if (MonoSingletonPrefab<DialogSettings>.Instance.dexterNames.Contains(DialogController.Instance.currentSpeaker))
                    {
                        CharacterNameInfo listenerInfo = DialogHelper.GetListenerNameInfo(DialogController.Instance.PeekNextSubdialog());
                        speakerName = listenerInfo.AssetName;
                        localizedName = listenerInfo.LocalizedName;
                        // The reference comes from the first listener of the current content
                        // entry; with no listener the speaker's reference is kept.
                        var listenerRefs = DialogController.Instance.DialogContentList[DialogController.GlobalIndex].Listeners.ToManagedList();
                        if (listenerRefs.Count > 0)
                            characterRef = listenerRefs[0].Ref;
                    }

                    // Retrieve the generic AV or CH related with the character
                    genericAV = GetGenericTexture(characterRef, mDefaultMaleCH, mDefaultFemaleCH);

                    MonoSingletonPrefab<DialogStateMachine>.Instance.leftCharacterController.HideText();
                    MonoSingletonPrefab<DialogStateMachine>.Instance.rightCharacterController.HideText();
                    // The right controller stays hidden for the whole call; OnLeave re-activates
                    // it.
                    MonoSingletonPrefab<DialogStateMachine>.Instance.rightCharacterController.gameObject.SetActive(false);

                    MonoSingletonPrefab<DialogStateMachine>.Instance.leftVignettesController.ResetVignettes();
                    MonoSingletonPrefab<DialogStateMachine>.Instance.rightVignettesController.ResetVignettes();

                    // The left controller is set, without transition and in the neutral variation,
                    // to one of two fixed character assets depending on isDarkSide.
                    if (MonoSingletonPrefab<DialogStateMachine>.Instance.isDarkSide)
                    {
                        MonoSingletonPrefab<DialogStateMachine>.Instance.leftCharacterController.SetCharacterNoTransition("Dark_Passenger", true, CHARACTER_VARIATIONS._Neutral);
                    }
                    else
                    {
                        MonoSingletonPrefab<DialogStateMachine>.Instance.leftCharacterController.SetCharacterNoTransition("Dexter_Morgan", true, CHARACTER_VARIATIONS._Neutral);
                    }

                    //init mask and scale
                    var characterPositionParser = new CharacterPositionParser("CH_" + speakerName);
                    // Empty for a symmetric speaker, otherwise "_Right"; it goes into every caller
                    // texture name and position key, e.g. speaker X asymmetric gives "CH_X_Right"
                    // + "_Neutral" = "CH_X_Right_Neutral".
                    var asymmetric = "";

                    if (!MonoSingletonPrefab<DialogController>.Instance.speakerSimmetric)
                    {
                        asymmetric = "_Right";
                    }

                    _callerFace.gameObject.SetActive(true);
                    _callerBody.gameObject.SetActive(true);
                    // Masks and colours are restored before the caller is shown, so no fade state
                    // from an earlier use carries over.
                    ResetFadeEffectValues();

                    // SetSpeakerFacePhone variables
                    _callerFace.texture = (Texture2D)new SafeTexture2D("CH_" + speakerName + asymmetric + CHARACTER_VARIATIONS._Neutral.ToString(), genericAV);
                    _callerBody.texture = (Texture2D)new SafeTexture2D("CH_" + speakerName + asymmetric + CHARACTER_VARIATIONS._Body.ToString(), genericAV);

                    // Generic logic
                    if (_callerFace.texture == genericAV)
                    {
                        // A fallback face is shown at unit scale and at the texture's own pixel
                        // size, with no body offset applied.
                        AdjustGenericCharacterTexture(genericAV);
                    }
                    else
                    {
                        AdjustCharacterTexture(characterPositionParser, asymmetric);
                    }
                    // The name line also carries the current local time in the culture's short
                    // format.
                    _callerName.text = string.Format("{0} {1}", localizedName, DateTime.Now.ToShortTimeString());
                    _newCallBanner.SetActive(true);
                    _callerMask.SetActive(true);
                    _callerOverlay.SetActive(true);
                    // A new pool of six bubbles is built on every entry and disposed in OnLeave.
                    _bubblePool = new ObjectPool(this, _bubblePrefab, 6, 6);

                    MonoSingletonPrefab<DialogStateMachine>.Instance.background.material.mainTexture = MonoSingletonPrefab<DialogStateMachine>.Instance.leftCharacterController.backgroundTexture;
                    // The coroutine starts only after setup inside the fade callback, so ringing
                    // and the click wait follow it.
                    StartCoroutine(OnEnterEnum());
                }
            );
        }

        /// <summary>
        /// Reset the value of mask for caller texture, caller body and caller name
        /// </summary>
        private void ResetFadeEffectValues()
        {
            // Fill is restored to full on both masks so that the caller is fully shown.
            ResetMask(_callerMask.GetComponent<Image>());
            ResetMask(_callerOverlay.GetComponent<Image>());
            _callerBody.color = Color.white;
            _callerFace.color = Color.white;
            _callerName.color = Color.black;
        }

        /// <summary>
        /// White at full opacity and a full fill amount make the mask image cover its whole area
        /// again.
        /// </summary>
        private static void ResetMask(Image image)
        {
            image.color = Color.white;
            image.fillAmount = 1;
        }

        /// <summary>
        /// Only the face rect is sized; the body rect keeps whatever size it had before.
        /// </summary>
        public void AdjustGenericCharacterTexture(Texture2D texture)
        {
            _callerFace.transform.localScale = new Vector3(1f, 1f, 1f);
            _callerFace.GetComponent<RectTransform>().sizeDelta = new Vector2(texture.width, texture.height);
        }

        /// <summary>
        /// The body is offset from the face by -0.33 times the difference between the parsed body
        /// and neutral positions, e.g. body (300, -600) minus neutral (0, 0) gives anchoredPosition
        /// (-99, 198).
        /// </summary>
        public void AdjustCharacterTexture(CharacterPositionParser characterPositionParser, string asymmetric)
        {
            var halfResolution = false;
            _callerBody.GetComponent<RectTransform>().anchoredPosition = (characterPositionParser.GetCharacterPosition(asymmetric + CHARACTER_VARIATIONS._Body) -
                                                                      characterPositionParser.GetCharacterPosition(asymmetric + CHARACTER_VARIATIONS._Neutral)) *
                                                                     -0.33f;

            //We need to know if the requested texture was the HD texture or the SD texture. We don't have direct information about if we load HD textures as default or not
            //so we determine whether we used half or full resolution textures by comparing the height of the body texture.
            if (_callerBody.mainTexture.height > 1000)
            {
                halfResolution = true;
            }

            // Body textures taller than 1000 pixels are drawn at their own size and shorter ones
            // doubled, e.g. 512×900 becomes a 1024×1800 rect while 1024×1800 stays as it is; the
            // face uses the flag from the body's height, not its own.
            _callerBody.GetComponent<RectTransform>().sizeDelta = new Vector2(_callerBody.mainTexture.width * (halfResolution ? 1 : 2), _callerBody.mainTexture.height * (halfResolution ? 1 : 2));
            _callerFace.GetComponent<RectTransform>().sizeDelta = new Vector2(_callerFace.mainTexture.width * (halfResolution ? 1 : 2), _callerFace.mainTexture.height * (halfResolution ? 1 : 2));
        }
        
        /// <summary>
        /// Ringing phase: it blocks on waitForClick and only then fades back in, calling
        /// base.OnEnter after the fade finishes.
        /// </summary>
        IEnumerator OnEnterEnum()
        {
            // Skip stays disabled while the phone rings and is re-enabled straight after the
            // click.
            DialogController.EnableSkipButton(false);
            // play call
            MasterAudio.PlaySoundAndForget(_incomingSoundName);

            TutorialPointingHandView hand = null;

            // Until the first-time tutorial is complete, a pointing hand is shown in
            // mTutorialHandContainer; hand is assigned only when the promise resolves.
            if (!FTUEUtils.IsFtueCompleted)
            {
                ((IPromise)GUIManager.ShowUI<TutorialPointingHandView>(
                    new TutorialPointingHandModel(
                        new TutorialPointingHandModel.TutorialPointingConfig(Vector2.zero, false)),
                    () => { },
                    false,
                    mTutorialHandContainer)
                    .Then(pointingHand =>
                        hand = pointingHand
                    )).Done();
            }
 
            // Set here and polled once per frame until OnClick clears it, so a click before this
            // point has no effect.
            waitForClick = true;
            while (waitForClick)
            {
                yield return null;
            }
            DialogController.EnableSkipButton(true);

            if (hand != null)
            {
                hand.CloseGui();
            }

            // Stops every playing instance of the ringtone, not just the one started above.
            MasterAudio.StopAllOfSound(_incomingSoundName);

            _callerOverlay.SetActive(false);

            // Banner and mask stay up until the fade from black finishes, then base.OnEnter runs.
            MonoSingletonPrefab<FadeController>.Instance.FadeFromBlack(MonoSingletonPrefab<DialogSettings>.Instance.fadeTime, () =>
            {
                _newCallBanner.SetActive(false);
                _callerMask.SetActive(false);
                base.OnEnter();
            });  
        }
        
        private bool waitForClick;
        /// <summary>
        /// Only has an effect while OnEnterEnum is waiting; it just clears the flag polled there.
        /// </summary>
        public void OnClick()
        {
            waitForClick = false;
        }

        /// <summary>
        /// Teardown happens on a black screen and base.OnLeave runs only after fading back in; the
        /// bubble list is cleared before the pool that supplied its items is disposed.
        /// </summary>
        public override void OnLeave()
        {
            currentState = State.Leaving;

            MonoSingletonPrefab<FadeController>.Instance.FadeToBlack(MonoSingletonPrefab<DialogSettings>.Instance.fadeTime, () =>
            {
                _newCallBanner.SetActive(false);
                _bubbleList.Clear();
                _bubblePool.Dispose();

                // The right controller hidden in OnEnter is re-activated, and the left controller
                // and vignettes are reset for whatever state follows.
                MonoSingletonPrefab<DialogStateMachine>.Instance.rightCharacterController.gameObject.SetActive(true);
                MonoSingletonPrefab<DialogStateMachine>.Instance.leftCharacterController.ResetDexter();
                MonoSingletonPrefab<DialogStateMachine>.Instance.leftVignettesController.ResetVignettes();
                MonoSingletonPrefab<FadeController>.Instance.FadeFromBlack(MonoSingletonPrefab<DialogSettings>.Instance.fadeTime, () =>
                {
                    base.OnLeave();
                });
            });
        }
        
        /// <summary>
        /// The emotion text maps to a variation, and any unmatched value, including null, stays
        /// neutral.
        /// </summary>
        public override void OnUpdateDialog(IArticySubDialog subDialog, string speakerName, string listenerName)
        {
            var emotion = CHARACTER_VARIATIONS._Neutral;
            string variation = DialogHelper.GetEmotion(subDialog);

            if (variation == "Angry")
            {
                emotion = CHARACTER_VARIATIONS._Angry;
            }
            else if (variation == "Happy")
            {
                emotion = CHARACTER_VARIATIONS._Happy;
            }
            else if (variation == "Wondering")
            {
                emotion = CHARACTER_VARIATIONS._Wondering;
            }
            else if (variation == "Surprised")
            {
                emotion = CHARACTER_VARIATIONS._Surprised;
            }
            else if (variation == "Sad")
            {
                emotion = CHARACTER_VARIATIONS._Sad;
            }
            
            var bubbleObj = _bubblePool.GetObject();
            var bubbleRect = bubbleObj.GetComponent<RectTransform>();
            // When the list hands back a rect, that bubble is freed to the pool for reuse.
            var returnedRect = _bubbleList.PushItem(bubbleRect);
            if (returnedRect != null)
            {
                _bubblePool.FreeObject(returnedRect.gameObject);
            }

            // Update completes or advances from this bubble.
            mCurrentBubble = bubbleObj.GetComponent<PhoneBubble>();
            // Speakers in dexterNames get no avatar; others get a SafeTexture2D built from both
            // "AV_" and "av_" prefixed names with a sex-based generic fallback. In both branches
            // the callback sets the left emotion and shows vignettes.
            if(MonoSingletonPrefab<DialogSettings>.Instance.dexterNames.Contains(speakerName))
            {
                    mCurrentBubble.Init(GetBubbleTitle(speakerName), DialogHelper.GetDialogText(subDialog), null, () => {
                        MonoSingletonPrefab<DialogStateMachine>.Instance.leftCharacterController.SetEmotion(emotion);
                        MonoSingletonPrefab<DialogStateMachine>.Instance.leftVignettesController.DisplayVignettes(subDialog);
                    });
            }
            else
            {
                Texture2D genericAV = null;
                genericAV = GetGenericTexture(subDialog.Speaker.Ref, mDefaultMaleAV, mDefaultFemaleAV);
                mCurrentBubble.Init(GetBubbleTitle(speakerName), DialogHelper.GetDialogText(subDialog), (Texture2D)new SafeTexture2D("AV_" + speakerName, "av_" + speakerName, genericAV), () => {
                        MonoSingletonPrefab<DialogStateMachine>.Instance.leftCharacterController.SetEmotion(emotion);
                        MonoSingletonPrefab<DialogStateMachine>.Instance.leftVignettesController.DisplayVignettes(subDialog);
                    });
            }
        }

        protected virtual string GetBubbleTitle(string speakerName)
        {
            // Returns the display name mapped from the asset speaker name in CharNameMapping;
            // subclasses can override it.
            return MonoSingletonPrefab<DialogController>.Instance.CharNameMapping[speakerName];
        }

        /// <summary>
        /// Required by IObjectPoolOwner; freed bubbles need no extra handling here.
        /// </summary>
        public void NotifyObjectFreed(GameObject obj)
        {
        }
        
        private PhoneBubble mCurrentBubble = null;
        /// <summary>
        /// A click while Running does one thing, in priority order: kill an active tween, else
        /// finish a bubble still revealing, else show the next dialog line. Before the first bubble
        /// exists, a click with no tween does nothing.
        /// </summary>
        private void Update()
        {
            if (currentState == State.Running)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    if (currentTween != null)
                    {
                        currentTween.Kill(false);
                    }
                    else if(mCurrentBubble != null)
                    {
                        if (mCurrentBubble.IsRevealing)
                        {
                            mCurrentBubble.CompleteFill();
                        }
                        else
                        {
                            MonoSingletonPrefab<DialogController>.Instance.ShowNextDialog();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a character from the reference and picks the male name for Male, and the female
        /// name for every other sex value.
        /// </summary>
        private Texture2D GetGenericTexture(Reference reference, string male, string female)
        {
            var actor = new Entity(reference);
            var character = new BaseCharacter(actor.Ref);
            Texture2D genericAsset = null;

            if (character.Sex == BaseCharacter.SexType.Male)
            {
                genericAsset = (Texture2D)new SafeTexture2D(male);
            }
            else
            {
                genericAsset = (Texture2D)new SafeTexture2D(female);
            }

            return genericAsset;

        }
    }
}
