/*
 * Forwards each dialog update unchanged to the sub-dialog state machine singleton, so this state
 * draws no characters or text itself and leaves all staging to that machine.
 */
using ArticyEngine;

namespace Dialog
{
    public class BaseDialogState : DialogState
    {
        //--PUBLIC METHODS-----------------------------------------------------
        public override void OnUpdateDialog(IArticySubDialog subDialog, string speakerName, string listenerName)
        {
            MonoSingletonPrefab<SubDialogStateMachine>.Instance.UpdateDialog(subDialog, speakerName, listenerName);
        }
        //---------------------------------------------------------------------
    }
}
