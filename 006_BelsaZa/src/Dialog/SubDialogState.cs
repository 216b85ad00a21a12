/*
 * Drives ordinary two-character conversations. Each update maps the line's emotion text to a
 * variation, then checks the speaker and listener against the speaker-to-controller map on the
 * dialog state machine singleton. An empty map starts the scene through the base class, and two
 * known names get a plain portrait and text update. Two unknown names fade to black and restage
 * from scratch, while one unknown name swaps just that character with a transition. Swaps rely on
 * inherited helpers for Harry's controller, Dexter monologues and back-facing variations, and each
 * path ends by showing the speaker's text and vignettes, in some cases only from a transition
 * callback. OnLeave tweens the background image's color back to white.
 */
using ArticyEngine;
using DG.Tweening;
using UnityEngine;

namespace Dialog
{
    public class SubDialogState : DialogState
    {
        //--PUBLIC METHODS-----------------------------------------------------
        public override void OnLeave()
        {
            // The tween to white runs over the settings' character tween time; it is started
            // before base.OnLeave and is not awaited.
            DOTween.To(() => MonoSingletonPrefab<DialogStateMachine>.Instance.BackgroundRawImage.color, x => MonoSingletonPrefab<DialogStateMachine>.Instance.BackgroundRawImage.color = x, Color.white, MonoSingletonPrefab<DialogSettings>.Instance.characterTweenTime);
            base.OnLeave();
        }
        public override void OnUpdateDialog(IArticySubDialog subDialog, string speakerName, string listenerName)
        {
            // Neutral covers any emotion text outside the five exact matches below, including
            // null.
            CHARACTER_VARIATIONS emotion = CHARACTER_VARIATIONS._Neutral;
            string dialogEmotion = DialogHelper.GetEmotion(subDialog);
            if (dialogEmotion == "Angry")
            {
                emotion = CHARACTER_VARIATIONS._Angry;
            }
            else if (dialogEmotion == "Happy")
            {
                emotion = CHARACTER_VARIATIONS._Happy;
            }
            else if (dialogEmotion == "Wondering")
            {
                emotion = CHARACTER_VARIATIONS._Wondering;
            }
            else if (dialogEmotion == "Surprised")
            {
                emotion = CHARACTER_VARIATIONS._Surprised;
            }
            else if (dialogEmotion == "Sad")
            {
                emotion = CHARACTER_VARIATIONS._Sad;
            }

            // Branches are tested in order, so the last two only run when exactly one of the two
            // names is missing from the map.
            if (MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter.Count == 0)
            {
                // DialogPhaseStart is inherited; it is also the restart step after both characters
                // change.
                DialogPhaseStart(subDialog, speakerName, listenerName, emotion);
            }
            else if (MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter.ContainsKey(speakerName) && MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter.ContainsKey(listenerName))
            {
                DialogPhaseNormal(subDialog, speakerName, listenerName, emotion);
            }
            else if (!MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter.ContainsKey(speakerName) && !MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter.ContainsKey(listenerName))
            {
                // Example: the map holds A and B and the next line is C to D; neither key is
                // present, so the scene fades out and restarts with C and D.
                DialogPhaseChangeBothCharacters(subDialog, speakerName, listenerName, emotion);
            }
            else if (!MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter.ContainsKey(speakerName))
            {
                // Example: the map holds A and B and the line is C to B; only the speaker is new,
                // so only that side is changed.
                DialogPhaseChangeSpeaker(subDialog, speakerName, listenerName, emotion);
            }
            else if (!MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter.ContainsKey(listenerName))
            {
                DialogPhaseChangeListener(subDialog, speakerName, listenerName, emotion);
            }
        }
        //---------------------------------------------------------------------
        //--PRIVATE METHODS----------------------------------------------------
        private void DialogPhaseNormal(IArticySubDialog subDialog, string speakerName, string listenerName, CHARACTER_VARIATIONS emotion)
        {
            // Both lookups run before the empty-name checks, so both names must already be keys,
            // which the caller's ContainsKey tests ensure.
            BaseCharacterCtrl speakerController = MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[speakerName];
            BaseCharacterCtrl listenerController = MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[listenerName];
            if (!string.IsNullOrEmpty(speakerName))
            {
                speakerController.SetCharacter(speakerName, DialogHelper.GetSpeakerSymmetric(subDialog), emotion);
            }
            if (!string.IsNullOrEmpty(listenerName))
            {
                // The listener's variation comes from BackVariation applied to the speaker's name,
                // not from the line's emotion.
                listenerController.SetCharacter(listenerName, DialogHelper.GetListenerSymmetric(subDialog), BackVariation(speakerName));
                // Listener vignettes are reset only when neither side is Harry, so the listener
                // keeps its vignettes in lines involving Harry.
                if (listenerName != MonoSingletonPrefab<DialogSettings>.Instance.harryName &&
                    speakerName != MonoSingletonPrefab<DialogSettings>.Instance.harryName)
                {
                    listenerController.ResetVignettes();
                }
            }
            // The background follows the speaker's controller, so it changes whenever the speaking
            // side changes.
            MonoSingletonPrefab<DialogStateMachine>.Instance.background.material.mainTexture = MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[speakerName].backgroundTexture;
            listenerController.HideText();
            speakerController.DisplayText(DialogHelper.GetDialogText(subDialog));
            speakerController.DisplayVignettes(subDialog);
        }
        private void DialogPhaseChangeBothCharacters(IArticySubDialog subDialog, string speakerName, string listenerName, CHARACTER_VARIATIONS emotion)
        {
            // Text and vignettes are hidden first, and the fade to black starts only after the
            // vignette-out tween time.
            MonoSingletonPrefab<DialogStateMachine>.Instance.HideTextAndVignettes();
            this.DelayedAction(() =>
            {
                MonoSingletonPrefab<FadeController>.Instance.FadeToBlack(MonoSingletonPrefab<DialogSettings>.Instance.fadeTime, () =>
                {
                    //clear characters and assign new ones
                    MonoSingletonPrefab<DialogStateMachine>.Instance.leftCharacterController.SetCharacter(string.Empty, true, CHARACTER_VARIATIONS.None);
                    MonoSingletonPrefab<DialogStateMachine>.Instance.rightCharacterController.SetCharacter(string.Empty, true, CHARACTER_VARIATIONS.None);
                    // While the screen is black, both controllers are emptied and the map and name
                    // list cleared, so DialogPhaseStart finds an empty map exactly as on a scene's
                    // first line.
                    MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter.Clear();
                    MonoSingletonPrefab<DialogStateMachine>.Instance.currentCharacters.Clear();
                    DialogPhaseStart(subDialog, speakerName, listenerName, emotion);
                });
            }, MonoSingletonPrefab<DialogSettings>.Instance.vignetteOutTweenTime);
        }
        private void DialogPhaseChangeSpeaker(IArticySubDialog subDialog, string speakerName, string listenerName, CHARACTER_VARIATIONS emotion)
        {
            // An empty speaker is logged and the line is dropped, so nothing is shown for it.
            if (string.IsNullOrEmpty(speakerName))
            {
                Debug.LogError("No speaker in conversation! Something is wrong.");
                return;
            }

            BaseCharacterCtrl speakerController = null;

            // When DialogPhaseCharacterSwap returns the Harry name, the new speaker is drawn on
            // the harryCtrl of the listener's controller, which must therefore be a CharacterCtrl.
            string harryCheck = DialogPhaseCharacterSwap(speakerName, listenerName);
            if (harryCheck == MonoSingletonPrefab<DialogSettings>.Instance.harryName)
            {
                speakerController = (MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[listenerName] as CharacterCtrl).harryCtrl;
            }
            else
            {
                speakerController = MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[speakerName];
            }

            // Vignettes are hidden and reset only for speakers other than Harry.
            if (speakerName != MonoSingletonPrefab<DialogSettings>.Instance.harryName)
            {
                speakerController.HideAndResetVignettes();
            }
            speakerController.HideText();
            // The first callback updates the background, redraws the listener and handles Dexter
            // monologues. The second displays the speaker's text and vignettes, so text appears
            // only once the controller invokes it.
            speakerController.SetCharacterWithTransition(speakerName, DialogHelper.GetSpeakerSymmetric(subDialog), emotion, () =>
            {
                // The map is indexed by the new speaker here, so it must hold speakerName by the
                // time this callback runs.
                MonoSingletonPrefab<DialogStateMachine>.Instance.background.material.mainTexture = MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[speakerName].backgroundTexture;
                MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[listenerName].SetCharacter(listenerName, DialogHelper.GetListenerSymmetric(subDialog), BackVariation(speakerName));
                HandleDexterMonologue(speakerName, listenerName);

                // Listener vignettes are reset only when the new speaker is not Harry.
                if (speakerName != MonoSingletonPrefab<DialogSettings>.Instance.harryName)
                {
                    MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[listenerName].ResetVignettes();
                }
            },
            () =>
            {
                MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[speakerName].DisplayText(DialogHelper.GetDialogText(subDialog));
                MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[speakerName].DisplayVignettes(subDialog);
            });
        }
        private void DialogPhaseChangeListener(IArticySubDialog subDialog, string speakerName, string listenerName, CHARACTER_VARIATIONS emotion)
        {
            BaseCharacterCtrl listenerController = null;

            // Mirrors the speaker swap with the roles reversed: a Harry result places the listener
            // on the harryCtrl of the speaker's controller.
            string harryCheck = DialogPhaseCharacterSwap(listenerName, speakerName);
            if (harryCheck == MonoSingletonPrefab<DialogSettings>.Instance.harryName)
            {
                listenerController = (MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[speakerName] as CharacterCtrl).harryCtrl;
            }
            else
            {
                listenerController = MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[listenerName];
            }

            listenerController.HideText();
            // An empty listener is cleared with the None variation, and all of the speaker's
            // updates and text run from the first callback, with no second callback.
            if (string.IsNullOrEmpty(listenerName))
            {
                listenerController.SetCharacterWithTransition(listenerName, DialogHelper.GetListenerSymmetric(subDialog), CHARACTER_VARIATIONS.None, () =>
                {
                    HandleDexterMonologue(speakerName, listenerName);
                    MonoSingletonPrefab<DialogStateMachine>.Instance.background.material.mainTexture = MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[speakerName].backgroundTexture;
                    MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[speakerName].SetCharacter(speakerName, DialogHelper.GetSpeakerSymmetric(subDialog), emotion);
                    MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[speakerName].DisplayText(DialogHelper.GetDialogText(subDialog));
                    MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[speakerName].DisplayVignettes(subDialog);
                },
                null);
            }
            else
            {
                // Otherwise the listener arrives with BackVariation for the speaker, and the text
                // waits for the second callback as in the speaker swap.
                listenerController.SetCharacterWithTransition(listenerName, DialogHelper.GetListenerSymmetric(subDialog), BackVariation(speakerName), () =>
                {
                    HandleDexterMonologue(speakerName, listenerName);
                    MonoSingletonPrefab<DialogStateMachine>.Instance.background.material.mainTexture = MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[speakerName].backgroundTexture;
                    MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[speakerName].SetCharacter(speakerName, DialogHelper.GetSpeakerSymmetric(subDialog), emotion);
                },
                () =>
                {
                    MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[speakerName].DisplayText(DialogHelper.GetDialogText(subDialog));
                    MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[speakerName].DisplayVignettes(subDialog);
                });
            }
        }
        //---------------------------------------------------------------------
    }
}
