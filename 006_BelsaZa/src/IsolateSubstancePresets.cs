using System;
using Minigames.Internal;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Values are filled per field through the SwrveResource keys, so renaming a key changes which
/// remote value the field reads.
/// </summary>
[SwrveClass("Minigame.IsolateSubstance")]
public sealed class IsolateSubstancePresets : MinigamePresets<IsolateSubstancePresets.Preset>
{
    [Serializable]
    public class Preset : MinigamePreset
    {
        /// <summary>
        /// Indica la suma che deve fare l'insieme dei decoy rapistpetto alla risposta
        /// </summary>
        [Range(0, 100)]
        [SwrveResource("CohesionPercent")]
        public float cohesionPercent;

        /// <summary>
        /// Indica la percentuale di tolleranza nell'insieme della risposta esatta rispetto alla lente | superfluo
        /// </summary>
        [SwrveResource("OverlapTolerance")]
        [Range(0, 100)]
        public float overlapTolerance;

        /// <summary>
        /// Indica la percentuale di tolleranza nell'insieme degli answer irrelevanti rispetto alla lente
        /// |è superfluo | 
        /// </summary>
        [Range(0, 100)]
        [SwrveResource("OverlapToleranceBackground")]
        public float overlapToleranceBackground;

        /// <summary>
        /// Percentuale della distanza della risposta dalla lente
        /// </summary>
        [SwrveResource("AnswerRepulsion")]
        [Range(0, 100)]
        public float answerRepulsion;
        
        /// <summary>
        /// variazione di dimensione rispetto a quella standard, in percentuale, dei decoy
        /// </summary>
        [Range(0, 100)]
        [SwrveResource("DecoySizeVariationPercent")]
        public float decoySizeVariationPercent;

        /// <summary>
        /// numero di decoy
        /// </summary>
        [SwrveResource("DecoyCount")]
        public int decoyCount;

        /// <summary>
        /// Scala per definire il rapporto tra la lente e il raggio della risposta giusta
        /// </summary>
        [Range(0.25f, 2)]
        [SwrveResource("MagnifierScale")]
        public float magnifierScale;

        /// <summary>
        /// Numero di skill che deve restare la mondo
        /// </summary>
		[Range(1, 20)]
        [SwrveResource("ClumpCount")]
        public int clumpCount = 1;
        /// <summary>
        /// Numero di answer
        /// </summary>
        [Range(1, 5)]
        [SwrveResource("AnswerCount")]
        public int answerCount = 1;

        /// <summary>
        /// Indica la percentuale di grandezza dei decoy rapportato alla lente
        /// </summary>
        [SwrveResource("DecoySizePercent")]
        [Range(0,100)]
        public float decoySizePercent = 100f;

        /// <summary>
        /// Indica la percentuale di grandezza dell'answer rapportata alla lente
        /// </summary>
        [Range(0, 100)]
        [SwrveResource("AnswerSizePercent")]
        public float answerSizePercent = 100f;
    }
}
