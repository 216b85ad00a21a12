/*
 * Tuning values for the stab minigame, each exposed to Swrve under the name in its attribute: how
 * many normal and bonus zones are spawned, cursor speed and size, zone size as a percent of the
 * bar, whether zone positions are shuffled, and whether a missed bonus zone is destroyed or turned
 * into a normal zone.
 */
using System;
using UnityEngine;

[SwrveClass("Minigame.KillStab")]
public sealed class KillStabPresets : MinigamePresets<KillStabPresets.Preset>
{
    [Serializable]
    public class Preset : MinigamePreset
    {
        /// <summary>
        /// Read as a count by the spawner; the range allows zero or one bonus zone.
        /// </summary>
        [SwrveResource("AmountOfBonusKillingZone")]
        [SerializeField]
        [Range(0, 1)]
        public int mAmountOfBonusKillingZone = 0;

        [Space(5f)]
        [SwrveResource("CursorSpeed")]
        [Range(0, 100)]
        [SerializeField]
        public int mCursorSpeed;

        [SwrveResource("RandomPosition")]
        [SerializeField]
        public bool mRandomPosition = false;

        [SwrveResource("BonusDestroyable")]
        [SerializeField]
        public bool mBonusDestroyable;

        [SwrveResource("AmountOfKillingZone")]
       [Space(5f)]
        [SerializeField]
        [Range(1, 3)]
        public int mAmountOfKillingZone = 5;

        /// <summary>
        /// Width of each normal zone as a percent of bar length.
        /// </summary>
        [SerializeField]
        [Range(0f, 100f)]
        [Space(5f)]
        [SwrveResource("SizeOfKillingZone")]
        public float mSizeOfKillingZone = 5f;



        [SerializeField]
        [Range(0f, 100f)]
        [SwrveResource("SizeOfCursor")]
        public int mSizeOfCursor = 5;
    }
}
