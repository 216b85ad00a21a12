/*
 * Reuses the BundleJobTests server setup to check two rules. The fetch given the higher priority
 * number calls back first, and BundleVersion comparisons ignore the parts below the chosen
 * precision.
 */
using System.Collections.Generic;
using CoreEngine.BundleManager;
using UnityEngine;
using Xunit;

namespace Game.Tests.CoreEngine
{
	/// <summary>
	/// The rules the bundle jobs rest on: which queued download starts first, and how bundle
	/// versions compare.
	/// </summary>
	[Collection("Engine")]
	public class BundleRuleTests
	{
		public BundleRuleTests()
		{
			BundleJobTests.ResetWithBundleServer("BundleRuleTests");
		}

		[Fact]
		public void HigherPriorityDownloadStartsFirst()
		{
			BundleJobTests.StartBundleScene();
			var order = new List<string>();
			// props is queued first with priority 0 and heroes after it with 5, yet the heroes
			// callback comes first.
			DownloadManager.FetchAssetBundle("props", d => order.Add("props"), 0);
			DownloadManager.FetchAssetBundle("heroes", d => order.Add("heroes"), 5);

			Assert.True(EngineHost.RunUntil(() => order.Count == 2, 300));
			Assert.Equal(new[] { "heroes", "props" }, order);
		}

		[Fact]
		public void VersionsCompareOnlyUpToTheGivenPrecision()
		{
			var cached = new BundleVersion(1, 2, 3);
			var listed = new BundleVersion(1, 2, 4);

			// 1.2.4 against 1.2.3 compares equal at Minor precision but greater at Patch.
			Assert.Equal(0, listed.CompareTo(cached, BundleVersion.Precision.Minor));
			Assert.True(listed.CompareTo(cached, BundleVersion.Precision.Patch) > 0);
			Assert.True(new BundleVersion(1, 3, 0).CompareTo(listed, BundleVersion.Precision.Minor) > 0);
			Assert.Equal(listed.ToString(), BundleVersion.FromIdentifier(listed.Identifier).ToString());
		}
	}
}
