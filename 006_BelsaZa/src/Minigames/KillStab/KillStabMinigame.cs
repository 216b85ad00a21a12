/*
 * Spawns and controls the stab minigame's kill zones. KillingBar.Start assigns MiniGame and calls
 * Spawn, which creates normal and bonus zones from the preset, places them and configures the
 * cursor. The minigame controller calls StartIntro and StartGameplay, and the bar calls
 * SetCompelete and then EndGame after a hit. EndGame runs the callback stored by StartMinigame.
 */
using DG.Tweening;
using Minigames.Internal;
using System;
using UnityEngine;
using System.Collections.Generic;
namespace Minigames.KillStab
{
    public class KillStabMinigame : BaseMinigame<KillStabMinigame.RLD>
    {
        public KillingBar MiniGame;
        [SerializeField]
        private GameObject mFieldPrefab;
        [SerializeField]
        private GameObject mBonusFieldPrefab;
        [SerializeField]
        private GameObject mParentForFields;
        [SerializeField]
        private KillingCursor mCursor;

        private Action mEndGameAction;

        public void Spawn()
        {
            // Indexes into mFieldsPosition; with random placement each zone takes an index from
            // this pool, so no two zones share a slot.
            List<int> allKillingFieldPositions = new List<int>();
            for (int i = 0; i < RLDData.mAmountOfKillingZone + RLDData.mAmountOfBonusKillingZone; i++)
            {
                allKillingFieldPositions.Add(i);
            }

            // Normal zones use indices after the bonus ones, matching the "First Bonus then
            // Normal" order; with 1 bonus, 2 normal and positions [20, 50, 80], normal zones get
            // 50 and 80.
            for (int i = RLDData.mAmountOfBonusKillingZone; i < RLDData.mAmountOfKillingZone + RLDData.mAmountOfBonusKillingZone; i++)
            {

                var tmp = Instantiate(mFieldPrefab);
                tmp.transform.SetParent(mParentForFields.transform);
                var killingField = tmp.GetComponent<NormalKillingField>();
                // Setup runs straight after Instantiate, before the zone's Start sizes its rect
                // from the bar.
                killingField.Setup(MiniGame);
                MiniGame.mFields.Add(killingField);
                // Reset after parenting so the zone starts at the origin with unit scale; its real
                // place is set by SetRect.
                killingField.transform.position = Vector3.zero;
                if (RLDData.mRandomPosition)
                {
                    var randomPosition = UnityEngine.Random.Range(0, allKillingFieldPositions.Count);
                    killingField.mPosition = RLDData.mFieldsPosition[allKillingFieldPositions[randomPosition]];
                    allKillingFieldPositions.RemoveAt(randomPosition);
                }
                else
                {
                    killingField.mPosition = RLDData.mFieldsPosition[i];
                }
                killingField.mWidthPercent = RLDData.mSizeOfKillingZone;
                killingField.transform.localScale = Vector3.one;
            }

            for (int i = 0; i < RLDData.mAmountOfBonusKillingZone; i++)
            {
                var tmp = Instantiate(mBonusFieldPrefab);
                tmp.transform.SetParent(mParentForFields.transform);
                var killingField = tmp.GetComponent<BonusKillingField>();
                killingField.Setup(MiniGame);
                MiniGame.mFields.Add(killingField);
                killingField.transform.position = Vector3.zero;
                if (RLDData.mRandomPosition)
                {
                    var randomPosition = UnityEngine.Random.Range(0, allKillingFieldPositions.Count);
                    killingField.mPosition = RLDData.mFieldsPosition[allKillingFieldPositions[randomPosition]];
                    allKillingFieldPositions.RemoveAt(randomPosition);
                }
                else
                {
                    // Without random placement the bonus zones take the first entries, so
                    // mFieldsPosition needs at least one entry per zone.
                    killingField.mPosition = RLDData.mFieldsPosition[i];
                }
                // Bonus zones always take 8 percent of the bar, not the preset size.
                killingField.mWidthPercent = 8f;
                killingField.transform.localScale = Vector3.one;

            }

            mCursor.mSpeed = RLDData.mCursorSpeed;
            mCursor.mWidthPercent = RLDData.mSizeOfCursor;
        }

        /// <summary>
        /// Swaps a bonus zone for a normal zone at the same position and width, then removes and
        /// destroys the bonus.
        /// </summary>
        public void UndoBonus(KillingField bonus)
        {
            var tmp = Instantiate(mFieldPrefab);
            tmp.transform.SetParent(mParentForFields.transform);
            var killingField = tmp.GetComponent<NormalKillingField>();
            killingField.Setup(MiniGame);
            killingField.mPosition = bonus.mPosition;
            killingField.mWidthPercent = bonus.mWidthPercent;
            killingField.transform.localScale = Vector3.one;


            MiniGame.mFields.Add(killingField);
            MiniGame.mFields.Remove(bonus);

            Destroy(bonus.gameObject);
        }

        public void SetCompelete()
        {
            Debug.Log("IsCompleted");
            // Reports whether the hit was on the bonus zone.
            MinigameController.FoundLastElement(MiniGame.MiniGameBonusWin);
        }

        public void EndGame()
        {
            Debug.Log("EndGame");
            mEndGameAction();
        }

        public void StartMinigame(Action endGameAction)
        {
            mEndGameAction = endGameAction;
            Minigames.Internal.MinigameController.Instance.Ready();
        }

        public override void StartIntro()
        {
            MiniGame.mAnimator.SetTrigger("Start");
        }

        public override void StartGameplay()
        {
            // Enables the bar's and the cursor's per-frame input and movement.
            MiniGame.MiniGameStarted = true;
            MiniGame.PlayTutorial();
        }

        [Serializable]
        public class RLD : KillStabPresets.Preset
        {
            [SerializeField]
            [Range(0f, 100f)]
            [SwrveResource("FieldsPositon")]
            [Tooltip("First Bonus then Normal")]
            public int[] mFieldsPosition;
        }
    }
}
