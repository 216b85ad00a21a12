using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests.Part006
{
	/// <summary>
	/// The part of the start the jobs below need: the remote configs they read (their defaults, or
	/// the instance a test gives) in SwrveDataManager, then TaldavexSingleton with the user.
	/// </summary>
	static class TestGame
	{
		// The configs the user's save reads when it is made and saved.
		static readonly Type[] StartConfigs = { typeof(FtueFixerConfig), typeof(AchievementsConfig), typeof(HappyHoursConfig), typeof(EconomyConfig) };

		public static SaveData.UserData Start(params SwrveConfig[] configs)
		{
			var all = new List<SwrveConfig>(configs);
			foreach (Type type in StartConfigs)
			{
				if (!all.Any(config => config.GetType() == type))
				{
					all.Add((SwrveConfig)ScriptableObject.CreateInstance(type));
				}
			}
			StartSwrveScene(all.ToArray());

			return Context().CurrentUser.Get();
		}

		/// <summary>
		/// The game's context as the game builds it: the TaldavexSingleton scene object makes its GameContext.
		/// </summary>
		public static GameContext Context()
		{
			new GameObject("TaldavexSingleton").AddComponent<TaldavexSingleton>();
			return TaldavexSingleton.Context;
		}

		/// <summary>
		/// The wrapper and the data manager on their scene objects; returns once the first
		/// resources (none, as no remote service answers) have been received.
		/// </summary>
		public static void StartSwrveScene(params SwrveConfig[] configs)
		{
			new GameObject("SwrveWrapper").AddComponent<SwrveWrapper>();
			var manager = new GameObject("SwrveDataManager").AddComponent<SwrveDataManager>();
			manager.SwrveConfigs = new List<SwrveConfig>(configs);
			Assert.True(EngineHost.RunUntil(SwrveDataManager.IsDataReceived, 100));
		}

		// A file the local bundle and file server hands out, under the persistent path's "server" folder.
		public static void Write(string relativePath, string content)
		{
			var path = Path.Combine(Application.persistentDataPath, "server", relativePath);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, content);
		}

		/// <summary>
		/// Sets a serialized field, declared on the object's class or one of its bases.
		/// </summary>
		public static void SetField(object target, string name, object value)
		{
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				var field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
				if (field != null)
				{
					field.SetValue(target, value);
					return;
				}
			}
			throw new MissingFieldException(target.GetType().Name, name);
		}

		public static GameObject Child(GameObject parent, string name)
		{
			var go = new GameObject(name, typeof(RectTransform));
			go.transform.SetParent(parent.transform, false);
			return go;
		}
	}
}
