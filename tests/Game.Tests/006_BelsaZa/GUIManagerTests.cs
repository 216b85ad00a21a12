using System;
using System.IO;
using System.Reflection;
using BelsaZa;
using CoreEngine.BundleManager;
using Game.Tests.CoreEngine;
using UnityEngine;
using Xunit;
using static Game.Tests.Part006.TestGame;

namespace Game.Tests.Part006
{
	/// <summary>
	/// A screen: GUIManager.ShowUI loads the view's prefab by name from a downloaded bundle, creates
	/// the presenter its [GUIAttribute] names and joins model, presenter and view.
	/// </summary>
	[Collection("Engine")]
	public class GUIManagerTests
	{
		public GUIManagerTests()
		{
			TestEngine.Reset("GUIManagerTests");
			Write("BMConfiger.json", "{\"bundleSuffix\":\"unity3d\",\"downloadThreadsCount\":1,\"downloadRetryTime\":1}");
			Write("BundleData.json", "{\"CommonGUI\":{\"size\":10,\"version\":{\"maj\":1,\"min\":0,\"rev\":0},\"resourceType\":\"Common\"}}");
			Write("Common/CommonGUI.unity3d", "GameSystemView\n");
		}

		// The context, the bundle scene and the asset loader, with the CommonGUI bundle downloaded.
		static void DownloadCommonGUI()
		{
			Context();
			BundleJobTests.StartBundleScene();
			new GameObject("Loader").AddComponent<DownlodAssetLoader>();
			var downloaded = false;
			DownloadManager.FetchAssetBundle("CommonGUI", d => downloaded = true);
			Assert.True(EngineHost.RunUntil(() => downloaded, 300));
		}

		[Fact]
		public void ShowUIOpensTheViewWithItsPresenterAndClosingDisposesThePresenter()
		{
			DownloadCommonGUI();

			GameSystemView view = null;
			var closed = 0;
			LockInputManager.EnableGameplayInput();
			GUIManager.ShowUI<GameSystemView>(new GameSystemModel(), () => closed++, true).Then(v => { view = v; }).Done();

			Assert.True(EngineHost.RunUntil(() => view != null, 100));
			Assert.True(GUIManager.IsUITypeActive(typeof(GameSystemView)));
			Assert.True(GUIManager.HasOpenedPopup);
			// The presenter, created from the view's attribute, locked gameplay input once the view
			// was connected.
			Assert.True(LockInputManager.IsLocked);
			Assert.True(EngineHost.RunUntil(() => view.CurrentState() == "Opened", 10));

			view.OnCloseClicked();
			Assert.True(EngineHost.RunUntil(() => view == null, 10));

			Assert.Equal(1, closed);
			Assert.False(GUIManager.IsUITypeActive(typeof(GameSystemView)));
			Assert.False(GUIManager.HasOpenedPopup);
			Assert.False(LockInputManager.IsLocked);
		}

		[Fact]
		public void AViewWhosePrefabIsNotInTheDownloadedBundlesFailsAndLeavesInputFree()
		{
			DownloadCommonGUI();
			var blocked = typeof(InputBlockerMask).GetField("mBlockValue", BindingFlags.NonPublic | BindingFlags.Static);
			var before = (int)blocked.GetValue(null);

			// A screen whose prefab no downloaded bundle holds: the load fails, and input, blocked
			// while it loaded, is free again.
			Exception failure = null;
			GUIManager.ShowUI<GenericMessageView>(new GenericMessageModel()).Catch(e => failure = e).Done();

			Assert.True(EngineHost.RunUntil(() => failure != null, 100));
			Assert.False(GUIManager.IsUITypeActive(typeof(GenericMessageView)));
			Assert.Equal(before, (int)blocked.GetValue(null));
		}
	}
}
