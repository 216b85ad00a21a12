/*
 * Stages an interrogation between two fixed characters: the one held in prisonerName, shown from
 * behind on the left controller, and the suspect on the right. OnEnter and OnLeave show and hide
 * the room table around the base transitions. Each update maps the line's emotion text to a
 * variation. The first line, seen as an empty speaker-to-controller map, assigns both controllers
 * and fades in, while later lines only refresh portraits and text. The suspect's name and last
 * emotion are kept in fields, so lines spoken by the other character still show the suspect with
 * the expression of their own latest line.
 */
using ArticyEngine;
using System;
using UnityEngine;

namespace Dialog
{
    public class InterrogationDialogState : DialogState
    {
        //--CONSTANTS----------------------------------------------------------
        private const float UpperBubblePositionX = -337.5f;
        //---------------------------------------------------------------------
        //--INNER VARIABLES----------------------------------------------------
        [SerializeField]
        private GameObject interrogationRoomTable;
        /// <summary>
        /// Set only by DialogPhaseStartInterrogation and compared with each later speaker to tell
        /// suspect lines from the other character's.
        /// </summary>
        private string suspect;
        /// <summary>
        /// Emotion of the suspect's latest line, reused while the suspect listens so their face
        /// keeps its expression; OnEnter and OnLeave do not reset it.
        /// </summary>
        private CHARACTER_VARIATIONS lastEmotion = CHARACTER_VARIATIONS._Neutral;
        //---------------------------------------------------------------------
        //--PUBLIC METHODS-----------------------------------------------------
        public override void OnEnter()
        {
            // The table is shown before base entry and hidden before base leave, so the two steps
            // mirror each other.
            interrogationRoomTable.SetActive(true);
            base.OnEnter();
        }
        public override void OnLeave()
        {
            interrogationRoomTable.SetActive(false);
            base.OnLeave();
        }
        public override void OnUpdateDialog(IArticySubDialog subDialog, string speakerName, string listenerName)
        {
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

            // An empty map is read as the first line of the interrogation; this state never clears
            // the map itself.
            if (MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter.Count == 0)
            {
                DialogPhaseStartInterrogation(subDialog, speakerName, listenerName, emotion);
            }
            else if (MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter.ContainsKey(speakerName) && MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter.ContainsKey(listenerName))
            {
                DialogPhaseNormal(subDialog, speakerName, listenerName, emotion);
            }
            else
            {
                // If either name is missing from the map, the line is only logged and its text is
                // never displayed.
                UnityEngine.Debug.LogError("A character changed during the interrogation! This shouldn't happen.");
            }
        }
        //---------------------------------------------------------------------
        //--PROTECTED METHODS--------------------------------------------------
        protected void DialogPhaseStartInterrogation(IArticySubDialog subDialog, string speakerName, string listenerName, CHARACTER_VARIATIONS emotion, Action onComplete = null)
        {
            string prisonerName = string.Empty;
            // Whichever name appears among the settings' generic names, dexterNames or harryName
            // goes into prisonerName, and the other becomes the suspect. Example: if the speaker
            // is the Harry name and the listener is X, suspect = X; if the speaker matches none of
            // them, the speaker becomes the suspect.
            if (MonoSingletonPrefab<DialogSettings>.Instance.genericCharactersNames.Contains(speakerName) ||
                MonoSingletonPrefab<DialogSettings>.Instance.dexterNames.Contains(speakerName) ||
                MonoSingletonPrefab<DialogSettings>.Instance.harryName == speakerName)
            {
                suspect = listenerName;
                prisonerName = speakerName;
            }
            else
            {
                suspect = speakerName;
                prisonerName = listenerName;
            }
            // prisonerName always takes the left controller and the suspect the right, whichever
            // of them speaks first.
            MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter.Add(prisonerName, MonoSingletonPrefab<DialogStateMachine>.Instance.leftCharacterController);
            MonoSingletonPrefab<DialogStateMachine>.Instance.currentCharacters.Add(prisonerName);
            MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter.Add(suspect, MonoSingletonPrefab<DialogStateMachine>.Instance.rightCharacterController);
            MonoSingletonPrefab<DialogStateMachine>.Instance.currentCharacters.Add(suspect);

            // The background comes from the controller of whoever speaks this first line.
            MonoSingletonPrefab<DialogStateMachine>.Instance.background.material.mainTexture = MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[speakerName].backgroundTexture;
            // prisonerName is drawn with _Back and no transition; the symmetry flag read for it is
            // the speaker's, whether prisonerName is speaking or listening.
            MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[prisonerName].SetCharacterNoTransition(prisonerName, DialogHelper.GetSpeakerSymmetric(subDialog), CHARACTER_VARIATIONS._Back);
            MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[suspect].SetCharacterNoTransition(suspect, DialogHelper.GetListenerSymmetric(subDialog), emotion);

            MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[prisonerName].SetBubbleArrowPositionX(UpperBubblePositionX);
            // Text appears only inside the fade callback, and onComplete runs after it, so
            // anything chained on onComplete sees the first line already displayed.
            MonoSingletonPrefab<FadeController>.Instance.FadeFromBlackInstant(() =>
            {
                MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[speakerName].DisplayText(DialogHelper.GetDialogText(subDialog));
                onComplete?.Invoke();
            });
        }
        private void DialogPhaseNormal(IArticySubDialog subDialog, string speakerName, string listenerName, CHARACTER_VARIATIONS emotion)
        {
            // Only suspect lines redraw the suspect with a new emotion and update lastEmotion.
            // When the other character speaks, the suspect as listener is redrawn with
            // lastEmotion, and prisonerName's portrait stays as it was set at the start.
            if (speakerName == suspect)
            {
                MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[speakerName].SetCharacter(speakerName, DialogHelper.GetSpeakerSymmetric(subDialog), emotion);
                lastEmotion = emotion;
            }
            else
            {
                MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[listenerName].SetCharacter(listenerName, DialogHelper.GetListenerSymmetric(subDialog), lastEmotion);
            }
            MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[listenerName].HideText();
            MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[speakerName].DisplayText(DialogHelper.GetDialogText(subDialog));
            // Vignettes always go through the right vignettes controller here, whichever side is
            // speaking.
            MonoSingletonPrefab<DialogStateMachine>.Instance.rightVignettesController.DisplayVignettes(subDialog);
        }
        //---------------------------------------------------------------------
    }
}
