/*
 * Carries the configuration for the pointing-hand tutorial: target position, rotations, arrow,
 * press-and-hold and mouse docking.
 */
namespace BelsaZa
{
    using UnityEngine;

    public sealed class TutorialPointingHandModel : IGUIModel, ITutorialPointingHandModel
    {
        private TutorialPointingConfig mConfig;

        public TutorialPointingHandModel()
        {
            // The default points at the origin with the hand rotated 138 degrees, a tap rather
            // than a hold, and an undocked mouse.
            mConfig = new TutorialPointingConfig(Vector2.zero, false, 138f, false, false);
        }

        public TutorialPointingHandModel(TutorialPointingConfig config)
        {
            mConfig = config;
        }

        public ITutorialPointingConfig Config { get { return mConfig; } }

        public void Dispose() { }

        public class TutorialPointingConfig : ITutorialPointingConfig
        {
            public TutorialPointingConfig(Vector2 targetPosition, bool displayArrow = false, float handRotation = 0, bool pressAndHold = false, bool dockMouse = true, float arrowRotation = 0)
            {
                TargetPosition = targetPosition;
                // Arrow display and mouse docking are forced off on mobile regardless of the
                // arguments; for example, displayArrow true on mobile still gives false.
                DisplayArrow = !PlatformConfig.IsMobile && displayArrow;
                DockMouse = !PlatformConfig.IsMobile && dockMouse;
                HandRotation = handRotation;
                ArrowRotation = arrowRotation;
                PressAndHold = pressAndHold;
            }

            public Vector2 TargetPosition { get; private set; }
            public bool DisplayArrow { get; private set; }
            public bool DockMouse { get; private set; }
            public float HandRotation { get; private set; }
            public float ArrowRotation { get; private set; }
            public bool PressAndHold { get; private set; }
        }
    }
}
