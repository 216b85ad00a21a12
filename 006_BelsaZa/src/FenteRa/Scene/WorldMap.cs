/*
 * World map scene controller. PreLoad reloads the general, achievement and non-case locales, opens
 * a loading if needed, runs the base preload and resets GameData. It then unloads the completed
 * bundles of the case just left and clears the current case, and PostLoad starts the menu music.
 */
namespace FenteRa.Scene
{
    using CoreEngine.BundleManager;
    using Taldavex;
    using Taldavex.Promise;
    using ArticyEngine.Structures;

    using TaskParams;
using ArticyEngine;
using TaldavexDexterApi;

    public class WorldMap : Scenes
    {
        public override string UnityScene
        {
            get
            {
                return "WorldMap";
            }
        }

        public override IPromise PreLoad(Scenes currentScene)
        {
            // Markets are only marked dirty while the localization manager is falling back.
            if (LocalizationManager.IsFallingBack)
            {
                MarketController.SetMarketsDirty();
            }

            // We load the case locales no matter what, so the localization manager can be dirty by the "first span location" locale
            LocalizationManager.LoadLocalesForCase(null);
            LocalizationManager.LoadGeneralLocales(null);
            LocalizationManager.LoadAchievementLocales(null);
            return StartLoadingIfNotLoading()
                .ThenAsync((dummy) => base.PreLoad(currentScene))
                .ThenAsync(() =>
                {
                    return GameData.Instance.Reset();
                })
                .Then(() =>
                {
                    string caseName = NavigationController.CurrentCase;
                    // With no current case there is nothing to release, and CurrentCase is left as
                    // it is.
                    if (string.IsNullOrEmpty(caseName))
                    {
                        return;
                    }
                    foreach (var pair in NavigationController.ListCaseBundles(caseName))
                    {
                        // Only bundles flagged completed are unloaded; the rest stay loaded.
                        if (pair.Value.IsCompleted)
                        {
                            DownloadManager.UnloadAssetBundle(pair.Key);
                        }
                    }
                    // Cleared only after GameData.Reset has resolved, so the reset still runs
                    // while the case name is set.
                    NavigationController.CurrentCase = string.Empty;
                });
        }


        public override IPromise PostLoad(Scenes previousScene)
        {
            PlayMusic("Menu_Music");
            return base.PostLoad(previousScene);
        }
    }
}
