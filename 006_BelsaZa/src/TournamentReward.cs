/*
 * Fills one row of a tournament reward list: score text, reward icon, selection background and
 * rank.
 */
using System.Collections.Generic;
using CoreEngine.BundleManager;
using UnityEngine;
using UnityEngine.UI;

public class TournamentReward : MonoBehaviour
{
    [SerializeField] private Sprite mUnselectedBackground;
    [SerializeField] private Sprite mSelectedBackground;
    [SerializeField] private Image mBackground;
    [SerializeField] private Text mScore;
    [SerializeField] private Image mRewardIcon;
    [SerializeField] private Text mRank;
    [SerializeField] private List<GameObject> mRankBackground;

    private void SetSelected(bool selected)
    {
        // Without a background image, the call does nothing.
        if (mBackground == null)
        {
            return;
        }

        if (selected)
        {
            mBackground.sprite = mSelectedBackground;
        }
        else
        {
            mBackground.sprite = mUnselectedBackground;
        }
    }

    public void SetReward(string type, int amount, bool selected)
    {
        // An amount of 50 shows as +50.
        mScore.text = string.Format("+{0}", amount);
        string texture;
        // A type missing from Quest.RewardIconMap leaves the icon as it was.
        if (Quest.RewardIconMap.TryGetValue(type, out texture))
        {
            var sprite = AssetLoader.LoadAsset<Texture2D>(texture).CreateSprite();
            mRewardIcon.SetTextureAndKeepRatio(sprite);
        }

        // Only true is applied; false keeps whatever background is already set.
        if (selected)
        {
            SetSelected(selected);
        }
    }

    public void OverrideRank(int rank)
    {
        if (mRank != null)
        {
            mRank.text = rank.ToString();
        }

        if (mRankBackground != null)
        {
            rank--; // Ranks start at 1 but our list starts at 0
            // An out-of-range rank, including an original rank of 0 or below, returns without
            // touching the backgrounds.
            if (rank < 0 || rank >= mRankBackground.Count)
            {
                return;
            }

            // Exactly one background ends up active: rank 1 shows entry 0 and hides the rest.
            for (int i = 0; i < mRankBackground.Count; ++i)
            {
                mRankBackground[i].SetActive(rank == i);
            }
        }
    }
}
