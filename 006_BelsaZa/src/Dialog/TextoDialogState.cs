/*
 * Specializes the phone dialog state for text messages. OnInit sets its incoming sound and state
 * and registers this component as the static instance, which OnDestroy clears. Bubble titles pair
 * the speaker's mapped display name with the current time.
 */
using DG.Tweening;
using System;
using ArticyEngine;
using UnityEngine;

namespace Dialog
{
    public class TextoDialogState : PhoneDialogState
    {
        private static TextoDialogState _instance;

        //--PUBLIC PROPERTIES--------------------------------------------------
        public static TextoDialogState Instance { get { return _instance; } }

        //--PUBLIC METHODS-----------------------------------------------------
        public override void OnInit()
        {
            _incomingSoundName = "Dial_Text_01";
            currentState = State.Initialized;
            // A later OnInit on another instance replaces this reference, and OnDestroy on any
            // instance clears it.
            _instance = this;
        }

        public void OnDestroy()
        {
            _instance = null;
        }
        //---------------------------------------------------------------------
        //--PROTECTED METHODS--------------------------------------------------
        protected override string GetBubbleTitle(string speakerName)
        {
            // The time is the local clock in the current culture's short time format, so a title
            // reads as the mapped name, a space, then that time.
            return MonoSingletonPrefab<DialogController>.Instance.CharNameMapping[speakerName] + " " + DateTime.Now.ToShortTimeString();
        }
        //---------------------------------------------------------------------
    }
}
