/*
 * Holds the tunable settings of the find-object minigame as a serializable preset nested in a
 * MinigamePresets collection. Each field has a default value, an inspector Range or Slider limit
 * where one is given, and a SwrveResource key under which it is exposed.
 */
using System;
using Minigames.ExtractSubstance;

using UnityEngine;
using CoreEngine;
using Swrve.MessageCenter;

/// <summary>
/// Inherits from MinigamePresets. Contains RLD and RLD update for FindObject Minigame
/// </summary>
[SwrveClass("Minigame.FindObject")]
public sealed class FindObjectPresets : MinigamePresets<FindObjectPresets.Preset>
{
    /**
     * FindObject MiniGame PresetClass
     */
    [System.Serializable]
    public class Preset : MinigamePreset
    {

        [SwrveResource("NumberOfDecoys")]
        public int _numberOfDecoys = 5;

        [SerializeField]
        [SwrveResource("ElementSize")]
        [Range(0, 100)]
        public float _elementSize = 100;


		[Range(0, 100)]
        [SwrveResource("AnswerSize")]
        public float _answerSize = 100;

        /// <summary>
        /// Percent of the decoy parent's rect over which random decoys are scattered;
        /// FindObjectMinigame centres this range on zero.
        /// </summary>
        [SwrveResource("DecoyScatter")]
        [Slider(0, 100)]
        public float _decoyScatter = 100f;

        [Slider(0f, 100f)]
        [SwrveResource("AnswerPosition")]
        public float _answerPosition = 100f;

        /// <summary>
        /// Minimum number of decoys placed over the answer; when the pixel search finds fewer
        /// spots, random points make up the rest.
        /// </summary>
        [SwrveResource("AnswerDepth")]
        public int _answerDepth = 3;

        [SwrveResource("MaxDraggedDecoysCount")]
		[Range(1, 20)]
        public int _maxDraggedDecoysCount = 1;

		[Slider(0, 1)]
        [SwrveResource("SecondaryDragRatio")]
        public float _secondaryDragRatio = 0.5f;

    }
}
