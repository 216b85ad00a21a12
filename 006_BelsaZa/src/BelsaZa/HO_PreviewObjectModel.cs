/*
 * Model for the HO preview. It holds a position, a sprite and a target ID, gives the preview
 * duration, and raises OnAnimationCompleted when the presenter reports that the animation has
 * finished.
 */
using System;
using UnityEngine;

namespace BelsaZa
{
    public sealed class HO_PreviewObjectModel : IDisposable, IGUIModel, IHO_PreviewObjectModel
    {
        /// <summary>
        /// Starts as an empty delegate, so AnimationCompleted can invoke it before anyone
        /// subscribes.
        /// </summary>
        private Action mOnAnimationCompleted = () => { };
        private string mTargetID;

        public HO_PreviewObjectModel()
        {
        }

        public HO_PreviewObjectModel(Vector3 position, Sprite sprite, string targetID, Action onAnimationCompleted = null)
        {
            Position = position;
            Sprite = sprite;
            mTargetID = targetID;
            // Adding a null callback leaves the empty default unchanged.
            OnAnimationCompleted += onAnimationCompleted;
        }

        public event Action OnAnimationCompleted
        {
            add { mOnAnimationCompleted += value; }
            remove { mOnAnimationCompleted -= value; }
        }

        public Vector3 Position { get; set; }

        public Sprite Sprite { get; set; }

        public string TargetID
        {
            get
            {
                return mTargetID;
            }
        }

        public float PreviewLength
        {
            get
            {
                // The cheat forces 0 and an unfinished FTUE forces 1; when both apply, the cheat
                // wins and the result is 0.
                var length = SwrveConfig.Get<ho_config>().ObjectPreviewLength;
                if (HiddenObjectSceneController.DisplaySortedHiddenObjectCheat)
                {
                    length = 0.0f;
                }
                else if (!FTUEUtils.IsFtueCompleted)
                {
                    length = 1.0f;
                }

                return length;
            }
        }

        public void Dispose()
        {
            // Calling AnimationCompleted after Dispose throws, because the delegate is null.
            mOnAnimationCompleted = null;
        }

        public void AnimationCompleted()
        {
            mOnAnimationCompleted();
        }
    }
}
