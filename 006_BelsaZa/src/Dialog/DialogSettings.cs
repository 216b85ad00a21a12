/*
 * Singleton prefab holding inspector-tuned dialog presentation values: fade and tween durations,
 * vignette layout and easing, text reveal timing, and the character names that trigger special
 * cases. Every value is a serialized private field behind a read-only property, so it can only be
 * changed in the inspector on the prefab. On awake it configures DOTween and sets the static
 * sdMultiplier from the device's resolution profile, which other dialog code reads to scale
 * textures.
 */
using System.Collections.Generic;
using DG.Tweening;
using HeavyDutyInspector;
using UnityEngine;
using CoreEngine.BundleManager;

namespace Dialog
{
    public class DialogSettings : MonoSingletonPrefab<DialogSettings>
    {
        /// <summary>
        /// Static, so every caller reads it without an instance; it stays 1 until OnAwake runs,
        /// then becomes 1 on hi-resolution profiles and 2 otherwise. PhoneBubble multiplies a face
        /// icon's texture size by it, so a 64x64 icon is laid out at 128x128 when the multiplier is
        /// 2.
        /// </summary>
        public static float sdMultiplier = 1f;

        /// <summary>
        /// The order values make the section header draw above the field's comment in the
        /// inspector; each section below repeats this pattern.
        /// </summary>
        [ComplexHeader("General", Style.Line, Alignment.Center, ColorEnum.White, ColorEnum.Cyan, order = 0)]
        [SerializeField]
        [Comment("Duration of the fade to/from black.", order = 1)]
        private float _fadeTime;
        public float fadeTime { get { return _fadeTime; } }
        [SerializeField]
        [Comment("Width of the screen in a 16:9 aspect ratio, assuming a height of 1536, which is the height of an iPad retina's screen. Don't change this.")]
        private float _maxScreenWidth;
        public float maxScreenWidth { get { return _maxScreenWidth; } }

        [ComplexHeader("Characters", Style.Line, Alignment.Center, ColorEnum.White, ColorEnum .Cyan, order = 0)]
        [SerializeField]
        [Comment("Time characters take to appear.", order = 1)]
        private float _characterTweenTime;
        public float characterTweenTime { get { return _characterTweenTime; } }
        [SerializeField]
        [Comment("Time characters take to disappear.")]
        private float _characterLeaveTweenTime;
        public float characterLeaveTweenTime { get { return _characterLeaveTweenTime; } }
        [SerializeField]
        [Comment("Time emotion take to crossfade.")]
        private float _emotionTweenTime;
        public float emotionTweenTime { get { return _emotionTweenTime; } }

        [SerializeField]
        [Comment("Harry's name in the dialog file (with underscores instead of spaces). This is used to detect special cases involving Harry.")]
        private string _harryName;
        public string harryName { get { return _harryName; } }

        [SerializeField]
        [Comment("Dexter's names in the dialog file (with underscores instead of spaces). This is used to detect special cases involving Dexter.")]
        private List<string> _dexterNames;
        /// <summary>
        /// The property returns the serialized list itself rather than a copy, so a caller that
        /// adds or removes names changes the settings for every later reader;
        /// genericCharactersNames behaves the same way.
        /// </summary>
        public List<string> dexterNames { get { return _dexterNames; } }

        [SerializeField]
        [Comment("Default character to load when the character's images are missing (with underscores instead of spaces). Helps prevent having pink everywhere.")]
        private string _defaultName;
        public string defaultName { get { return _defaultName; } }

        [SerializeField]
        [Comment("Color to apply to the background during Monologues/Conversations with Harry.")]
        private Color _monologueColor;
        public Color monologueColor { get { return _monologueColor; } }

        [SerializeField]
        [Comment("Generic characters names in the dialog file (with underscores instead of spaces). This is used to detect special cases involving generic characters only.")]
        private List<string> _genericCharactersNames;
        public List<string> genericCharactersNames { get { return _genericCharactersNames; } }

        [ComplexHeader("Vignettes", Style.Line, Alignment.Center, ColorEnum.White, ColorEnum .Cyan, order = 0)]
        [SerializeField]
        [Comment("Time vignettes take to appear.", order = 1)]
        private float _vignetteInTweenTime;
        public float vignetteInTweenTime { get { return _vignetteInTweenTime; } }
        [SerializeField]
        [Comment("Time vignettes take to disappear.", order = 1)]
        private float _vignetteOutTweenTime;
        public float vignetteOutTweenTime { get { return _vignetteOutTweenTime; } }

        [SerializeField]
        [Comment("Distance between the edge of the screen and the vignette. The vignette's position is otherwise dependant from its width.")]
        private float _vignetteOffset;
        public float vignetteOffset { get { return _vignetteOffset; } }

        [SerializeField]
        [Comment("Ease Type for the vignettes' entering animation.")]
        private Ease _vignettesEaseInType;
        public Ease vignettesEaseInType { get { return _vignettesEaseInType; } }
        [SerializeField]
        [Comment("Ease Type for the vignettes' leaving animation.")]
        private Ease _vignettesEaseOutType;
        public Ease vignettesEaseOutType { get { return _vignettesEaseOutType; } }

        [SerializeField]
        [Comment("Maximum size of the image inside the vignette.")]
        private float _vignetteMaxWidth;
        public float vignetteMaxWidth { get { return _vignetteMaxWidth; } }
        /// <summary>
        /// Height counterpart of vignetteMaxWidth; the two together bound the image inside a
        /// vignette.
        /// </summary>
        [SerializeField]
        private float _vignetteMaxHeight;
        public float vignetteMaxHeight { get { return _vignetteMaxHeight; } }

        [ComplexHeader("Text", Style.Line, Alignment.Center, ColorEnum.White, ColorEnum.Cyan, order = 0)]
        [SerializeField]
        [Comment("The time it takes to reveal a single line of text. " +
                "This number should stay small as revealing a partial line of text takes the same time as revealing a full line of text, " +
                "resulting in a small time where the line appears fully revealed, but clicking will not skip to the next phase of the dialog " +
                "because the empty part of the line of text is still \"revealing\".", order = 1)]
        private float _singleLineRevealTime;
        public float singleLineRevealTime { get { return _singleLineRevealTime; } }

        [SerializeField]
        [Comment("Time it takes for a Phone/Texto bubble to move up in the list. This should be equal or shorter than the Bubble animation.")]
        private float _phoneBubbleTweenTime;
        public float phoneBubbleTweenTime { get { return _phoneBubbleTweenTime; } }
        [SerializeField]
        [Comment("Ease Curve for the Phone/Texto bubble moving up in the list.\n" +
                 "X Axis represents the normalized time (Between 0-1).\n" +
                 "Y Axis represents the normalized position (Between 0-1).")]
        private AnimationCurve _bubbleEase;
        public AnimationCurve bubbleEase { get { return _bubbleEase; } }

        [ComplexHeader("DOTween", Style.Line, Alignment.Center, ColorEnum.White, ColorEnum.Cyan, order = 0)]
        [SerializeField]
        private DOTweenSettings _DOTweenSettings;

        /// <summary>
        /// Runs when the singleton prefab wakes, so any code reading sdMultiplier before then still
        /// sees its initial 1.
        /// </summary>
        protected override void OnAwake()
        {
            // Initializes DOTween without recycling tweens by default, with safe mode on and only
            // errors logged, then reserves capacity for 500 tweeners and 50 sequences so the pools
            // need not grow during play.
            DOTween.Init(false, true, LogBehaviour.ErrorsOnly).SetCapacity(500, 50);

            // Selects the factor multiplied into texture sizes: 1 keeps textures at their pixel
            // size on hi-resolution profiles, 2 doubles them on all others.
            if (ProfileConfigHelper.IsHiResolution())
            {
                sdMultiplier = 1;
            }
            else
            { 
                sdMultiplier = 2;
            }
            
        }
    }
}
