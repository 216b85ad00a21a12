using System;
using System.IO;
using Game.Tests.CoreEngine;
using UnityEngine;
using Xunit;
using static Game.Tests.Part006.TestGame;

namespace Game.Tests.Part006
{
	/// <summary>
	/// A deep link to a hidden-object scene of a case (DeepLinkData, as AppInit reads it at start):
	/// the case is found back from the link's hash among the bundles the server lists, and the
	/// target is reachable only once the save has finished the tutorials and scored that scene.
	/// </summary>
	[Collection("Engine")]
	public class DeepLinkTests
	{
		private const string CaseBundle = "Case_Metzger";

		public DeepLinkTests()
		{
			TestEngine.Reset("DeepLinkTests");
			Write("BMConfiger.json", "{\"bundleSuffix\":\"unity3d\",\"downloadThreadsCount\":1,\"downloadRetryTime\":1}");
			Write("BundleData.json",
				"{\"CommonGUI\":{\"size\":10,\"version\":{\"maj\":1,\"min\":0,\"rev\":0},\"resourceType\":\"Common\"}," +
				"\"" + CaseBundle + "\":{\"size\":10,\"version\":{\"maj\":1,\"min\":0,\"rev\":0},\"resourceType\":\"Common\"}}");
		}

		// The save at start: both tutorials done, one scene of the case scored.
		private static SaveData.UserData Start()
		{
			BundleJobTests.StartBundleScene();
			var user = TestGame.Start();
			var ftue = user.GetFTUEData();
			ftue.FTUECompleted.Set(true);
			ftue.ResourceStarsLearned.Set(true);
			ftue.ResourceExperienceLearned.Set(true);
			ftue.ResourceEnergyLearned.Set(true);
			ftue.ResourceCashLearned.Set(true);
			ftue.TacticalBoosterLearned.Set(true);
			user.GetHiddenObjectData("ho_kitchen").TotalScore.Set(12000);
			user.GetHiddenObjectData("ho_garden");
			new GameObject("DeepLinkData").AddComponent<DeepLinkData>();
			return user;
		}

		// The link's fields, as the link hands them over.
		private static void Link(string hoName)
		{
			DeepLinkData.Clear(true);
			DeepLinkData.TargetType = DeepLinkData.TargetTypeEnum.HO;
			DeepLinkData.TargetName = hoName;
			DeepLinkData.CaseName = CaseBundle;
		}

		[Fact]
		public void ALinkToAScoredSceneIsReachableAndNamesItsCase()
		{
			Start();
			Link("HO_Kitchen");

			Assert.Equal(DeepLinkData.GetHash(CaseBundle), DeepLinkData.CaseHash);
			Assert.True(DeepLinkData.MayReachTarget);
			Assert.Equal(DeepLinkData.FailureEnum.OK, DeepLinkData.LastError);
			Assert.Equal(CaseBundle, DeepLinkData.CaseName);
		}

		[Fact]
		public void ALinkToAnUnscoredSceneOrBeforeTheTutorialsEndNeedsProgress()
		{
			var user = Start();
			Link("HO_Garden");
			Assert.False(DeepLinkData.MayReachTarget);
			Assert.Equal(DeepLinkData.FailureEnum.NeedProgress, DeepLinkData.LastError);

			user.GetFTUEData().TacticalBoosterLearned.Set(false);
			Link("HO_Kitchen");
			Assert.False(DeepLinkData.MayReachTarget);
			Assert.Equal(DeepLinkData.FailureEnum.IncompleteFTUE, DeepLinkData.LastError);
		}
	}
}
