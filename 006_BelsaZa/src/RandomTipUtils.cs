/*
 * Returns a localized tip drawn at random without repeats from LoadingController.TipsToGive,
 * refilling it when empty.
 */
using System;

public class RandomTipUtils
{
    public static string GetRandomTip()
    {	
		int tipCount = 0;
		Int32.TryParse(LocalizationManager.GetLocal ("TIP_COUNT"), out tipCount);

        // A TIP_COUNT that is missing, cannot be parsed or is zero returns an empty string.
        if (tipCount == 0)
            return string.Empty;

        if (LoadingController.TipsToGive.Count <= 0)
            LoadingController.FillTipsIndexArray();

		int randomTipIndex = UnityEngine.Random.Range(0, LoadingController.TipsToGive.Count);
        int effectiveIndex = LoadingController.TipsToGive[randomTipIndex];

       
        LoadingController.TipsToGive.RemoveAt(randomTipIndex);

        string key = string.Format("TIP_{0}", effectiveIndex);
        return LocalizationManager.GetLocal(key);
    }
}
