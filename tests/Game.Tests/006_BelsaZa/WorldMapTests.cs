using System;
using System.IO;
using System.Linq;
using Access;
using ArticyEngine;
using ArticyEngine.Structures;
using BelsaZa;
using UnityEngine;
using Xunit;

namespace Game.Tests.Part006
{
	/// <summary>
	/// The world map: the story gives the cases in order, the save says which are reached (new),
	/// which have their wall passed (unlocked) and how many stars each holds; WorldMapController
	/// gives each case's marker that state.
	/// </summary>
	[Collection("Engine")]
	public class WorldMapTests : IDisposable
	{
		public WorldMapTests()
		{
			TestEngine.Reset("WorldMapTests");
			ObjectStore.Clear();
			ArticyWrapper.Init(false);
		}

		public void Dispose()
		{
			TestEngine.WaitForSaves();
		}

		static void AddStory(uint id, ushort template, string property, string value)
		{
			var data = new ObjectData { ObjectId = id, PrototypeId = template, TechnicalName = "Obj" + id };
			data.Properties[property] = value;
			ObjectStore.Add(data);
		}

		[Fact]
		public void EachCaseMarkerTakesTheStateItsSaveGives()
		{
			AddStory(1, BaseCase.TemplateId, "CaseName", "Case_A");
			AddStory(2, BaseCase.TemplateId, "CaseName", "Case_B");
			AddStory(3, BaseCase.TemplateId, "CaseName", "Case_C");
			AddStory(4, WorldMapOrderedCases.TemplateId, "OrderedCases", "Case_A\r\nCase_B\r\nCase_C");

			var user = TestGame.Start();
			user.GetCaseData("Case_A").IsNewCase.Set(true);
			user.GetCaseData("Case_A").IsUnlockedCase.Set(true);
			user.GetCaseData("Case_A").CachedStarsTotal.Set(45);
			user.GetCaseData("Case_B").IsNewCase.Set(true);
			user.CurrentCase.Set("Case_B");

			new GameObject("NavigationController").AddComponent<NavigationController>();
			var controller = new GameObject("WorldMapController").AddComponent<WorldMapController>();
			Assert.True(EngineHost.RunUntil(() => controller.MarkerModels.Count == 3, 600));

			var markers = controller.MarkerModels.ToDictionary(marker => marker.Name);
			// Reached with its wall passed: unlocked, and mastered with every star.
			Assert.True(markers["Case_A"].New);
			Assert.False(markers["Case_A"].Locked);
			Assert.True(markers["Case_A"].Mastered);
			// Reached, wall still standing, the user's current case: new.
			Assert.True(markers["Case_B"].New);
			Assert.True(markers["Case_B"].Locked);
			Assert.True(markers["Case_B"].Current);
			// Not reached: locked.
			Assert.False(markers["Case_C"].New);
			Assert.True(markers["Case_C"].Locked);
			Assert.Equal(new[] { 1, 2, 3 }, controller.MarkerModels.Select(marker => marker.Number).ToArray());
		}
	}
}
