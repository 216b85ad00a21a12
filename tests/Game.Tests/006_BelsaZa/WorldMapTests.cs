using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Access;
using ArticyEngine;
using ArticyEngine.Structures;
using BelsaZa;
using CoreEngine.BundleManager;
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
		// The views the map shows, as the GUI bundle holds them.
		static readonly string[] MapViews = { "WorldmapMarkerView", "ResourcesView", "WorldmapMenuBarView", "FortuneWheelButtonView", "TournamentIconView", "AdsTheaterView", "TournamentResultView", "DailyRewardPopupView" };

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

		/// <summary>
		/// The remote configs the map's views read, their defaults unless given.
		/// </summary>
		internal static SaveData.UserData Start(params SwrveConfig[] configs)
		{
			var all = configs.ToList();
			foreach (Type type in new[] { typeof(XpLevelConfig), typeof(InvestigationConfig) })
			{
				if (!all.Any(config => config.GetType() == type))
				{
					all.Add((SwrveConfig)ScriptableObject.CreateInstance(type));
				}
			}
			return TestGame.Start(all.ToArray());
		}

		internal static void AddStory(uint id, ushort template, string property, string value)
		{
			var data = new ObjectData { ObjectId = id, PrototypeId = template, TechnicalName = "Obj" + id };
			data.Properties[property] = value;
			ObjectStore.Add(data);
		}

		/// <summary>
		/// The world map scene: its prefabs hold an object for each field their views name, and the
		/// map holds its containers. Returns the map once its views are up.
		/// </summary>
		internal static WorldMapController StartMap()
		{
			ScoreScreenTests.LoadGuiBundle(MapViews);
			foreach (string view in MapViews)
			{
				var prefab = AssetLoader.LoadAsset<GameObject>(view);
				FillPrefab(prefab.GetComponent(view), prefab, 4);
			}
			foreach (var state in AssetLoader.LoadAsset<GameObject>("WorldmapMarkerView").GetComponentsInChildren<WorldmapMarkerState>(true))
			{
				var icon = (GameObject)typeof(WorldmapMarkerState).GetField("mCurrentCaseIcon", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(state);
				icon.AddComponent<ActionAnimEnd>();
				icon.AddComponent<Animation>();
			}
			AssetLoader.LoadAsset<GameObject>("WorldmapMarkerView").GetComponent<WorldmapMarkerView>().MarkerNode.AddComponent<ActionAnimEnd>().gameObject.AddComponent<Animation>();
			AssetLoader.LoadAsset<GameObject>("ResourcesView").AddComponent<BoostEnergyBar>();

			new GameObject("NavigationController").AddComponent<NavigationController>();
			var map = new GameObject("WorldMapController").AddComponent<WorldMapController>();
			foreach (string container in new[] { "mMarkersContainer", "mMenuBarContainer", "mResourcesContainer" })
			{
				TestGame.SetField(map, container, TestGame.Child(map.gameObject, container));
			}
			TestGame.SetField(map, "mAdsTheaterContainer", TestGame.Child(map.gameObject, "AdsTheaterLeft").transform);
			Assert.True(EngineHost.RunUntil(() => map.ResourcesView != null && (!FTUEUtils.IsFtueCompleted || map.MenuBarView != null), 600));
			EngineHost.RunFrames(5);
			return map;
		}

		/// <summary>
		/// What a prefab holds: each empty object or component field gets a child carrying it (a
		/// behaviour or serializable class of the game's own filled the same way), each array an
		/// empty one.
		/// </summary>
		static void FillPrefab(object owner, GameObject host, int depth)
		{
			for (Type type = owner.GetType(); type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					Type fieldType = field.FieldType;
					if (field.GetValue(owner) != null || (!field.IsPublic && !field.IsDefined(typeof(SerializeField))))
					{
						continue;
					}
					if (fieldType.IsArray)
					{
						field.SetValue(owner, Array.CreateInstance(fieldType.GetElementType(), 0));
					}
					else if (fieldType.IsDefined(typeof(SerializableAttribute), false) && fieldType.IsClass && depth > 0)
					{
						object value = Activator.CreateInstance(fieldType);
						field.SetValue(owner, value);
						FillPrefab(value, host, depth - 1);
					}
					else if (fieldType == typeof(GameObject) || (typeof(Component).IsAssignableFrom(fieldType) && !fieldType.IsAbstract))
					{
						var child = TestGame.Child(host, field.Name);
						Component component = typeof(Transform).IsAssignableFrom(fieldType) ? child.transform : fieldType == typeof(GameObject) ? null : child.AddComponent(fieldType);
						field.SetValue(owner, (object)component ?? child);
						if (component != null && depth > 0 && fieldType.Assembly == typeof(WorldMapController).Assembly)
						{
							FillPrefab(component, child, depth - 1);
						}
					}
				}
			}
		}

		[Fact]
		public void EachCaseMarkerTakesTheStateItsSaveGives()
		{
			AddStory(1, BaseCase.TemplateId, "CaseName", "Case_A");
			AddStory(2, BaseCase.TemplateId, "CaseName", "Case_B");
			AddStory(3, BaseCase.TemplateId, "CaseName", "Case_C");
			// The order names a case the story doesn't hold: it has no marker and no number.
			AddStory(4, WorldMapOrderedCases.TemplateId, "OrderedCases", "Case_A\r\nCase_B\r\nCase_Gone\r\nCase_C");

			var user = Start();
			user.GetCaseData("Case_A").IsNewCase.Set(true);
			user.GetCaseData("Case_A").IsUnlockedCase.Set(true);
			user.GetCaseData("Case_A").CachedStarsTotal.Set(45);
			user.GetCaseData("Case_B").IsNewCase.Set(true);
			user.CurrentCase.Set("Case_B");

			StartMap();
			var markers = UnityEngine.Object.FindObjectsOfType<WorldmapMarkerView>().Select(view => view.Model).ToDictionary(marker => marker.Name);
			Assert.Equal(3, markers.Count);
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
			Assert.Equal(new[] { 1, 2, 3 }, new[] { "Case_A", "Case_B", "Case_C" }.Select(name => markers[name].Number).ToArray());
		}
	}
}
