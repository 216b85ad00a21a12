/*
 * Drags the syringe cursor with three inputs: an EventTrigger drag clamped to the screen, a touch
 * position passed in from outside that is ignored when a mouse is present, and, with a mouse
 * present and dragging enabled, the pointer followed every frame. Each move records the previous
 * position, flattens z and raises OnDragEvent. Dragging starts disabled until EnableDrag, and
 * ending a drag tweens the cursor back to where it started and then shows the arrows again.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Minigames.KillSyringe
{
    public class KillSyringeCursor : MonoBehaviour, IManipulableCursor
    {
        private const float ReturnToInitialPositionTimeInSeconds = 0.25f;

        [SerializeField]
        private RectTransform mTransform;
        [SerializeField]
        private Animator mArrows;

        private Vector2 mInitialPosition;
        private Vector2 mPreviousPosition;

        //for usage of mouse
        private static bool UseMouse
        {
            get
            {
                return Input.mousePresent;
            }
        }

        /// <summary>
        /// Starts with an empty handler so it can be invoked with no subscribers.
        /// </summary>
        private Action mOnDragEvent = () => { };

        public event Action OnDragEvent
        {
            add { mOnDragEvent += value; }
            remove { mOnDragEvent -= value; }
        }

        private void Start()
        {
            mInitialPosition = mTransform.position;
            DisableDrag();
        }

        public void OnDrag(BaseEventData data)
        {
            PointerEventData pointerData = data as PointerEventData;

            // Clamping keeps the cursor inside the screen before converting to world space.
            MoveCursor(Camera.main.ScreenToWorldPoint(ClampInScreen(pointerData.position)));
        }

        public void OnDrag(Vector3 position)
        {
            //if mouse, exit
            if (UseMouse)
            {
                return;
            }

            MoveCursor(position);
        }

        public void Update()
        {
            // Mouse following uses the EventTrigger's enabled flag as the drag switch.
            if(!UseMouse || !GetComponent<EventTrigger>().enabled)
            {
                return;
            }

            Camera cam = GetComponentInParent<Canvas>().worldCamera ?? Camera.main;
            Vector3 mousePosition = cam.ScreenToWorldPoint(Input.mousePosition);

            MoveCursor(mousePosition);
        }

        private void MoveCursor(Vector3 newPosition)
        {
            // Saved so CancelDrag can undo this one move.
            mPreviousPosition = mTransform.position;

            var r = newPosition;
            r.z = 0;
            mTransform.position = r;
            mOnDragEvent();
        }

        private Vector2 ClampInScreen(Vector2 position)
        {
            position.x = Mathf.Clamp(position.x, 0f, Screen.width);
            position.y = Mathf.Clamp(position.y, 0f, Screen.height);

            return position;
        }

        public void OnBeginDrag()
        {
            HideArrows();
        }

        public void OnEndDrag()
        {
            if (gameObject.activeSelf)
            {
                // Only an active object returns, over 0.25 seconds, and ShowArrows runs when the
                // tween finishes.
                GetComponent<LerpTranslate>().Translate(mTransform.position, mInitialPosition, ReturnToInitialPositionTimeInSeconds, ShowArrows);
            }
        }

        public void ShowArrows()
        {
            mArrows.SetBool("Visible", true);
        }

        public void HideArrows()
        {
            mArrows.SetBool("Visible", false);
        }

        public void DisableDrag()
        {
            GetComponent<EventTrigger>().enabled = false;
        }

        public void EnableDrag()
        {
            GetComponent<EventTrigger>().enabled = true;
        }

        public void AdjustPosition(Vector2 newPosition)
        {
            mTransform.position = newPosition;
        }

        public void CancelDrag()
        {
            // Undoes only the last move, not the whole drag.
            mTransform.position = mPreviousPosition;
        }
    }
}
