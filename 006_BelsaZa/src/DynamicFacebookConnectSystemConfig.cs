/*
 * Supplies gift and decoy entries per level from three '|'-separated strings: the winning prizes
 * and two decoy lists, aligned by index. GetGiftAndDecoys turns the entries at one level into
 * GiftData objects, the gift first and then each decoy. GiftData splits each "Name_Quantity"
 * entry, looks up its sprite and applies the HappyHoursConfig modifier.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DynamicFacebookConnectSystemConfig : SwrveConfig
{
    public class GiftData
    {
        private const string GiftSpritePrefix = "Prize_";
        private static FortuneWheelImageMapping mImageMapping;
        private Sprite mVisual;

        public GiftData(string rawData, bool isGift)
        {
            // Fetched once, then cached in a static field shared by all GiftData instances.
            if (mImageMapping == null)
            {
                mImageMapping = SwrveConfig.Get<FortuneWheelImageMapping>();
            }

            // Example: "Cash_500" as a gift gives Name "Cash", sprite key "Prize_Cash" and
            // quantity 500 before the modifier. A name containing '_' would move the number out of
            // index 1 and make int.Parse throw.
            var splitData = rawData.Split('_');
            Name = splitData[0];
            mVisual = mImageMapping.GetImage((isGift ? GiftSpritePrefix : string.Empty) + Name);
            Quantity = SwrveConfig.Get<HappyHoursConfig>().ApplyResourceModifier(int.Parse(splitData[1]), Name, false, false);
        }

        public string Name { get; private set; }

        public int Quantity { get; private set; }

        public Texture2D Visual
        {
            get { return mVisual != null ? mVisual.texture : null; }
        }
    }

    [SerializeField]
    [SwrveResource("WinningPrizes")]
    private string mWinningGifts;

    [SerializeField]
    [SwrveResource("Decoys1")]
    private string mDecoys1;

    [SerializeField]
    [SwrveResource("Decoys2")]
    private string mDecoys2;

    [SerializeField]
    [SwrveResource("DaysBetweenGifts")]
    private int mDaysBetweenGifts;

    [SerializeField]
    [SwrveResource("PopupTolerance")]
    private int mPopupTolerance = 0;

    public int DaysBetweenGifts
    {
        get { return mDaysBetweenGifts; }
    }

    public int GiftLevelCount
    {
        get { return mWinningGifts.Split('|').Length; }
    }

    public int PopupTolerance
    {
        get { return mPopupTolerance; }
    }

    public IList<GiftData> GetGiftAndDecoys(int level)
    {
        IList<GiftData> results = new List<GiftData>();

        var giftList = mWinningGifts.Split('|');
        // A level at or past the gift count gives an empty list. A negative level passes this
        // check and throws when indexing. Each decoy string needs at least level + 1 entries.
        if (giftList.Length <= level) return results;

        results.Add(new GiftData(giftList[level], true));
        results.Add(new GiftData(mDecoys1.Split('|')[level], false));
        results.Add(new GiftData(mDecoys2.Split('|')[level], false));
        return results;
    }
}
