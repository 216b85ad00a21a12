/*
 * Case scene controller: PreLoad chooses which loading screen to show, opens a loading if none is
 * running, runs the base preload and, only when arriving from the world map, initialises the case
 * named by NavigationController.NextCaseName. InitCase loads the case graph from the case's core
 * asset bundle and the case locales, hands them to GameData, then restores saved progression for
 * unfinished cases. Progression percent is recomputed last when marked dirty, and PostLoad starts
 * the menu music.
 */
namespace FenteRa.Scene
{
    using System;

    using TaskParams;

    using Taldavex;
    using Taldavex.Promise;
    using TaldavexDexterApi.Log;

    using SaveData;

    public class Case : Scenes
    {
        public override string UnityScene
        {
            get
            {
                return "CaseScene";
            }
        }

        public override IPromise PreLoad(Scenes currentScene)
        {
            bool isAutoPlay = false;
            // Each step waits for the previous promise, so the loading screen is configured before
            // loading starts and case initialisation runs only after the base preload resolves.
            return NavigationController.CheckForAutoPlayedFragment().ThenAsync((autoPlay) =>
            {
                isAutoPlay = autoPlay;
                // A pending auto-played fragment sends the player straight into a dialog, so the
                // loading screen is set up for DialogScene instead of this case scene.
                LoadingController.SetupNextLoadingScreen(currentScene, isAutoPlay ? DialogScene : this, NavigationController.CurrentTaskData);
                return StartLoadingIfNotLoading();
            }).ThenAsync((dummy) => base.PreLoad(currentScene))
                .ThenAsync(() =>
                {
                    // Other origins skip case initialisation and resolve with null.
                    if (currentScene == WorldMap)
                    {
                        return InitCase(currentScene);
                    }
                    else
                    {
                        return Deferred<object>.Success(null);
                    }
                }).Then(() =>
                {
                    // Runs after any case initialisation, so the percentage reflects the
                    // progression just restored.
                    if (CaseProgressionUtils.IsDirty)
                    {
                        CaseProgressionUtils.CalculProgressionPercent();
                    }
                });
        }

        static IPromise InitCase(Scenes currentScene)
        {
            // NextCaseName is the only input; an empty name fails the promise before any bundle or
            // locale work.
            string caseName = NavigationController.NextCaseName;
            if (string.IsNullOrEmpty(caseName))
            {
                return Deferred<object>.Failure(new Exception("No case to load"));
            }

            // The core bundle name is the case's bundle name plus "_Core"; this is only a lookup,
            // so a bundle that is not already loaded fails the promise.
            var assetBundle = CoreEngine.BundleManager.DownloadManager.GetAssetBundleByName(DexterUtils.CaseUtils.GetBundleNameForCase(caseName) + "_Core");
            if (assetBundle == null)
                return Deferred<object>.Failure(new Exception("Assetbundle not loaded for asset=" + DexterUtils.CaseUtils.GetBundleNameForCase(caseName) + "_Core"));
            // The case graph is the TextAsset stored in the core bundle under the case name
            // itself.
            var graphAsset = assetBundle.Load(caseName, typeof(UnityEngine.TextAsset)) as UnityEngine.TextAsset;

            //We load the case locales no matter what, so the localization manager can be dirty by the "first span location" locale.
            LocalizationManager.LoadLocalesForCase(caseName);

            return GameData.Instance.InitCase(graphAsset, true).ThenAsync(() =>
            {
                SaveData.UserData userData = TaldavexSingleton.Context.CurrentUser.Get();
                // Completed cases get no progression restore and resolve immediately.
                if (!userData.GetCaseData(caseName).IsCompleted.Get())
                {
                    // Feeds the saved progression string for this case into the Articy wrapper
                    // before the case rules are updated.
                    ArticyEngine.ArticyWrapper.SetProgression(string.IsNullOrEmpty(caseName) ? string.Empty : userData.GetCaseData(caseName).Progression.Value);
                    if (currentScene == WorldMap && !string.IsNullOrEmpty(caseName))
                    {
                        //Setting the case before processing rules, as the rules could alter it.
                        NavigationController.CurrentCase = caseName;
                        // The promise of the rule update becomes the result of InitCase.
                        return GameData.Instance.UpdateCaseWithProgress(caseName);
                    }
                }

                return Deferred<object>.Success(null);
            });
        }


        public override IPromise PostLoad(Scenes currentScene)
        {
            PlayMusic("Menu_Music");
            return base.PostLoad(currentScene);
        }
    }
}
