/*
 * Shows a briefing line with a single on-screen speaker. It maps the line's emotion text to a
 * character variation, then picks a phase from the speaker-to-controller map on the dialog state
 * machine singleton. An empty map means the briefing is starting, and a speaker already in the map
 * gets a normal update. Any other speaker only has their text shown on the right-hand controller,
 * without changing a portrait.
 */
using ArticyEngine;

namespace Dialog
{
    public class BriefingDialogState : DialogState
    {
        //--PUBLIC METHODS-----------------------------------------------------
        public override void OnUpdateDialog(IArticySubDialog subDialog, string speakerName, string listenerName)
        {
            // Neutral is the fallback for any emotion text outside the five exact, case-sensitive
            // matches below, including null.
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

            // The map is shared with the other dialog states through the singleton, so its
            // contents decide the phase rather than any field of this class.
            if (MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter.Count == 0)
            {
                // DialogPhaseStartNoTransition is inherited; the listener is passed as empty, so
                // only the speaker is staged for the briefing.
                DialogPhaseStartNoTransition(subDialog, speakerName, string.Empty, emotion);
            }
            else if (MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter.ContainsKey(speakerName))
            {
                DialogPhaseNormal(subDialog, speakerName, emotion);
            }
            else
            {
                // The error is only logged and the line still plays, using the right controller as
                // an off-screen voice.
                UnityEngine.Debug.LogError("Briefing has two different speakers! This shouldn't happen, but we will assume someone is speaking from out of screen.");
                MonoSingletonPrefab<DialogStateMachine>.Instance.rightCharacterController.DisplayText(DialogHelper.GetDialogText(subDialog));
            }
        }
        //---------------------------------------------------------------------
        //--PRIVATE METHODS----------------------------------------------------
        private void DialogPhaseNormal(IArticySubDialog subDialog, string speakerName, CHARACTER_VARIATIONS emotion)
        {
            // Unlike the other states, the flag argument is fixed at true rather than read from
            // the line's symmetry setting.
            MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[speakerName].SetCharacter(speakerName, true, emotion);
            MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[speakerName].DisplayText(DialogHelper.GetDialogText(subDialog));
            MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[speakerName].DisplayVignettes(subDialog);
        }
        //---------------------------------------------------------------------
    }
}
