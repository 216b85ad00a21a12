/*
 * Enumerations for dialog scenes, sub-dialog kinds, character image variations and a character's
 * on-screen phase; the first three enums each start at -1 for an invalid or empty value.
 */
using UnityEngine;

namespace Dialog
{
    public enum DialogStates
    {
        Invalid = -1,
        Base,
        Briefing,
        Interrogation,
        Kill
    }

    public enum SubDialogStates
    {
        Invalid = -1,
        SubDialog,
        SubDialogBack,
        PhoneDialog,
        TextoDialog
    }

    public enum CHARACTER_VARIATIONS
    {
        None = -1,
        _Body,
        _Back,
        _Angry,
        _Happy,
        _Neutral,
        _Sad,
        _Surprised,
        _Wondering,
        /// <summary>
        /// Count equals 8, covering _Body through _Wondering; later members continue from 9.
        /// </summary>
        Count,
        _Red,
        _Pupils,
        _Arm,
        _Arm_Texto,
        _Arm_Phone,
        ExtraCount,
        // The listener's back view, by the side it stands on; the controller picks the side's texture.
        NORMAL_LEFT = _Back, NORMAL_RIGHT = _Back, OFF_SCREEN_LEFT = _Back,
    }

	public enum CHARACTER_STATES
	{
		OffScreen,
		Entering,
		InDialogue,
		Leaving
	}
}
