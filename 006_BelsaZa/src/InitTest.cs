/*
 * Test launcher that loads a case file and lets the user start one of its first three chapters.
 * Start loads the case, reads the chapter fragment ids and shows one button per chapter. A click
 * sets up the repository for that chapter, downloads the base bundles and then loads the case
 * scene.
 */
using System.Collections.Generic;
using ArticyEngine;
using CoreEngine;
using CoreEngine.BundleManager;
using CoreEngine.Loader;
using Taldavex.Promise;
using UnityEngine;
using UnityEngine.UI;

public class InitTest : MonoBehaviour {

	[SerializeField] private Button Chapter1;
	[SerializeField] private Button Chapter2;
	[SerializeField] private Button Chapter3;

	private string CaseName = "TestCase";

	private string commandLineFilePath = string.Empty;

	private IList<uint> mChaptersId = new List<uint>();

	private readonly string[] ScenesToLoad =
	{
		"BaseScenes",
		"CommonGUI",
		"WorldMap"
	};


	public void Start ()
	{
		NavigationController.IsFlowTool = true;
        string[] commandLineArgs = System.Environment.GetCommandLineArgs();
        // The first command-line argument is used only when it names an existing file. Otherwise
        // the test case XML under streaming assets is used.
        if (commandLineArgs.Length > 1 && System.IO.File.Exists(commandLineArgs[1]))
        {
            commandLineFilePath = commandLineArgs[1];
        }
        else
        {
            commandLineFilePath = string.Format("{0}/{1}.xml", Application.streamingAssetsPath, CaseName);
        }
        GameData.Instance.InitCase(commandLineFilePath, true).Then(() =>
            {
                mChaptersId = ArticyWrapper.GetFragmentObjectIdOfAllChapter();
                // Required for refresh after case done.
                ArticyWrapper.Shutdown();
                // The visible buttons match the chapter count: two chapters show buttons 1 and 2.
                // This way ChapterClicked never indexes past the list.
                Chapter1.gameObject.SetActive(mChaptersId.Count > 0);
                Chapter2.gameObject.SetActive(mChaptersId.Count > 1);
                Chapter3.gameObject.SetActive(mChaptersId.Count > 2);

            }).Done();
	}

	private void OnSceneLoaded ( IDictionary<string, IAssetBundle> assets )
	{
		NavigationController.NextCaseName = CaseName;
		NavigationController.LoadScene(Scenes.CaseScene);
	}

	public void Chapter1Clicked ()
	{
		ChapterClicked(0);
	}

	public void Chapter2Clicked ()
	{
		ChapterClicked(1);
	}

	public void Chapter3Clicked ()
	{
		ChapterClicked(2);
	}

	private void ChapterClicked ( int index )
	{
		// Hiding the buttons first keeps a second click from starting another load.
		DesactivateAllChapterButton();
		ArticyWrapper.SetupRepository(commandLineFilePath, mChaptersId[index]);
		NavigationController.StartBundlesDownload(1, false, ScenesToLoad).Then(OnSceneLoaded).Done();
	}

	private void DesactivateAllChapterButton ()
	{
		Chapter1.gameObject.SetActive(false);
		Chapter2.gameObject.SetActive(false);
		Chapter3.gameObject.SetActive(false);
	}
}
