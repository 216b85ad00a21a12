using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Access;
using Access.Interop.Native;
using ArticyEngine.Structures;

namespace ArticyEngine
{
	/// <summary>
	/// The game's door to the story: it serves the objects of the story store as the template
	/// classes of ArticyEngine.Structures (chosen by template id) and keeps the player's way
	/// through the flow. A fragment is available once the repository starts at it or once one of
	/// the fragments leading to it is completed; completing it makes the fragments it leads to
	/// available. The progression is the list of completed fragment ids.
	/// Every member may be called from a pool thread.
	/// </summary>
	public static class ArticyWrapper
	{
		public static Action<string> Log = delegate { };
		public static Action<string> LogError = delegate { };

		private static readonly object sLock = new object();
		private static readonly HashSet<uint> sCompleted = new HashSet<uint>();
		private static readonly HashSet<uint> sAvailable = new HashSet<uint>();
		private static Dictionary<uint, Type> sTemplates;
		private static uint sStartId = Reference.EmptyId;

		/// <summary>
		/// Maps the template ids to the template classes. The flag tells an ahead-of-time compiled
		/// platform; the classes are found by reflection on every platform.
		/// </summary>
		public static void Init(bool aheadOfTimePlatform)
		{
			lock (sLock)
			{
				if (sTemplates != null)
				{
					return;
				}
				sTemplates = new Dictionary<uint, Type>();
				foreach (Type type in typeof(ArticyWrapper).Assembly.GetTypes())
				{
					FieldInfo field = type.GetField("TemplateId", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);
					if (field != null && field.FieldType == typeof(ushort) && typeof(IArticyObject).IsAssignableFrom(type))
					{
						sTemplates[(ushort)field.GetValue(null)] = type;
					}
				}
			}
		}

		#region Repository

		/// <summary>
		/// Starts a case. The story store holds what the host gave it, so the file (or its content)
		/// only names the case. The progression starts empty; with loadFirstFragment the first
		/// fragment of the flow is available.
		/// </summary>
		public static void SetupRepository(string path, bool loadFirstFragment)
		{
			Log("Story repository set up from " + path);
			Setup(loadFirstFragment ? FirstFragmentId() : Reference.EmptyId);
		}

		public static void SetupRepository(byte[] content, bool loadFirstFragment)
		{
			Log("Story repository set up from " + (content == null ? 0 : content.Length) + " bytes");
			Setup(loadFirstFragment ? FirstFragmentId() : Reference.EmptyId);
		}

		/// <summary>
		/// Starts a case at one chapter (see GetFragmentObjectIdOfAllChapter).
		/// </summary>
		public static void SetupRepository(string path, uint chapterFragmentId)
		{
			Log("Story repository set up from " + path + " at " + chapterFragmentId);
			Setup(chapterFragmentId);
		}

		/// <summary>
		/// Forgets the case: nothing is available or completed until the next setup.
		/// </summary>
		public static void Shutdown()
		{
			lock (sLock)
			{
				sStartId = Reference.EmptyId;
				sCompleted.Clear();
				sAvailable.Clear();
			}
		}

		/// <summary>
		/// The fragments that start a flow: top-level objects that lead somewhere and that no
		/// object leads to, in id order.
		/// </summary>
		public static List<uint> GetFragmentObjectIdOfAllChapter()
		{
			HashSet<uint> targets = new HashSet<uint>();
			List<ObjectData> all = ObjectStore.All;
			foreach (ObjectData data in all)
			{
				targets.UnionWith(data.Outputs);
			}
			List<uint> starts = new List<uint>();
			foreach (ObjectData data in all)
			{
				if (data.ParentId == Reference.EmptyId && data.Outputs.Count > 0 && !targets.Contains(data.ObjectId))
				{
					starts.Add(data.ObjectId);
				}
			}
			return starts;
		}

		private static uint FirstFragmentId()
		{
			List<uint> starts = GetFragmentObjectIdOfAllChapter();
			return starts.Count > 0 ? starts[0] : Reference.EmptyId;
		}

		private static void Setup(uint startId)
		{
			Init(false);
			lock (sLock)
			{
				sStartId = startId;
				sCompleted.Clear();
				SetupAvailableTasksLocked();
			}
		}

		#endregion

		#region Progression

		public static string GetProgression()
		{
			lock (sLock)
			{
				List<uint> ids = new List<uint>(sCompleted);
				ids.Sort();
				return string.Join(",", ids.ConvertAll(id => id.ToString(CultureInfo.InvariantCulture)).ToArray());
			}
		}

		/// <summary>
		/// Adds the completed fragments of a saved progression to the current one.
		/// </summary>
		public static void SetProgression(string progression)
		{
			lock (sLock)
			{
				foreach (string item in (progression ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
				{
					uint id;
					if (uint.TryParse(item, NumberStyles.None, CultureInfo.InvariantCulture, out id))
					{
						sCompleted.Add(id);
					}
					else
					{
						LogError("Not a progression: " + progression);
						break;
					}
				}
				SetupAvailableTasksLocked();
			}
		}

		public static void ResetProgression()
		{
			lock (sLock)
			{
				sCompleted.Clear();
				SetupAvailableTasksLocked();
			}
		}

		/// <summary>
		/// Rebuilds the available fragments from the start fragment and the completed ones.
		/// </summary>
		public static void SetupAvailableTasks()
		{
			lock (sLock)
			{
				SetupAvailableTasksLocked();
			}
		}

		private static void SetupAvailableTasksLocked()
		{
			sAvailable.Clear();
			if (sStartId != Reference.EmptyId && !sCompleted.Contains(sStartId))
			{
				sAvailable.Add(sStartId);
			}
			foreach (uint id in sCompleted)
			{
				AddAvailableOutputs(id);
			}
		}

		private static void AddAvailableOutputs(uint id)
		{
			ObjectData data = ObjectStore.Find(id);
			if (data == null)
			{
				return;
			}
			foreach (uint output in data.Outputs)
			{
				if (!sCompleted.Contains(output))
				{
					sAvailable.Add(output);
				}
			}
		}

		public static void CompleteFragment(IArticyObject fragment)
		{
			if (fragment == null || fragment.Ref == null)
			{
				LogError("CompleteFragment: no fragment");
				return;
			}
			lock (sLock)
			{
				uint id = fragment.Ref.ObjectId;
				sCompleted.Add(id);
				sAvailable.Remove(id);
				AddAvailableOutputs(id);
			}
		}

		public static bool IsFragmentCompleted(IArticyObject fragment)
		{
			lock (sLock)
			{
				return fragment != null && fragment.Ref != null && sCompleted.Contains(fragment.Ref.ObjectId);
			}
		}

		#endregion

		#region Queries

		/// <summary>
		/// Every object of template T (or, with includeDerived, of a template derived from T), in id order.
		/// </summary>
		public static List<T> FindFragmentsOfType<T>(bool includeDerived = true) where T : class, IArticyObject
		{
			return Select<T>(ObjectStore.All, includeDerived);
		}

		public static List<T> GetFragmentsOfType<T>() where T : class, IArticyObject
		{
			return FindFragmentsOfType<T>();
		}

		/// <summary>
		/// The available objects of template T (or, with includeDerived, of a derived template), in id order.
		/// </summary>
		public static List<T> FindAvailableFragmentsOfType<T>(bool includeDerived = true) where T : class, IArticyObject
		{
			return Select<T>(Available(), includeDerived);
		}

		public static List<BaseHiddenObjectScene> FindAvailableHiddenObjectScenes()
		{
			return FindAvailableFragmentsOfType<BaseHiddenObjectScene>();
		}

		/// <summary>
		/// The fragments a fragment leads to, by template id: one List of that template class per
		/// known template, empty when it leads to none.
		/// </summary>
		public static IDictionary<ushort, object> GetNextFragments(IArticyObject fragment)
		{
			Init(false);
			Dictionary<ushort, object> result = new Dictionary<ushort, object>();
			foreach (KeyValuePair<uint, Type> template in sTemplates)
			{
				result[(ushort)template.Key] = Activator.CreateInstance(typeof(List<>).MakeGenericType(template.Value));
			}
			ObjectData data = fragment == null || fragment.Ref == null ? null : ObjectStore.Find(fragment.Ref.ObjectId);
			if (data != null)
			{
				foreach (uint output in data.Outputs)
				{
					ObjectData target = ObjectStore.Find(output);
					IArticyObject next = Create(target);
					if (next != null)
					{
						((IList)result[(ushort)target.PrototypeId]).Add(next);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// The available fragments and every fragment not yet completed that they lead to, in
		/// flow order; an object of no known template gives null.
		/// </summary>
		public static List<IArticyObject> GetNextFragmentsRecursive()
		{
			List<IArticyObject> result = new List<IArticyObject>();
			HashSet<uint> seen = new HashSet<uint>();
			Queue<ObjectData> queue = new Queue<ObjectData>(Available());
			lock (sLock)
			{
				foreach (ObjectData data in queue)
				{
					seen.Add(data.ObjectId);
				}
				while (queue.Count > 0)
				{
					ObjectData data = queue.Dequeue();
					result.Add(Create(data));
					foreach (uint output in data.Outputs)
					{
						ObjectData target = ObjectStore.Find(output);
						if (target != null && !sCompleted.Contains(output) && seen.Add(output))
						{
							queue.Enqueue(target);
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// The top-level fragments that lead to a fragment, in id order; an object of no known
		/// template gives null.
		/// </summary>
		public static List<IArticyObject> GetPreviousFragments(IArticyObject fragment)
		{
			List<IArticyObject> result = new List<IArticyObject>();
			if (fragment == null || fragment.Ref == null)
			{
				return result;
			}
			foreach (ObjectData data in ObjectStore.All)
			{
				if (data.ParentId == Reference.EmptyId && data.Outputs.Contains(fragment.Ref.ObjectId))
				{
					result.Add(Create(data));
				}
			}
			return result;
		}

		/// <summary>
		/// The same object seen through another template class.
		/// </summary>
		public static T ConvertArticyType<T>(IArticyObject articyObject) where T : IArticyObject
		{
			return (T)Activator.CreateInstance(typeof(T), articyObject.Ref);
		}

		/// <summary>
		/// The lines a dialog holds, in flow order: from the lines no other line leads to, each line
		/// then the lines it leads to. The store keeps one text per line, so it serves the same text
		/// with or without locales.
		/// </summary>
		public static List<IArticySubDialog> GetDialogContents(IArticyObject dialog, bool noLocale)
		{
			List<IArticySubDialog> result = new List<IArticySubDialog>();
			if (dialog == null || dialog.Ref == null)
			{
				return result;
			}
			Dictionary<uint, ObjectData> lines = new Dictionary<uint, ObjectData>();
			HashSet<uint> targets = new HashSet<uint>();
			foreach (ObjectData data in ObjectStore.All)
			{
				if (data.ParentId == dialog.Ref.ObjectId)
				{
					lines[data.ObjectId] = data;
				}
			}
			foreach (ObjectData data in lines.Values)
			{
				targets.UnionWith(data.Outputs);
			}
			Queue<ObjectData> queue = new Queue<ObjectData>();
			HashSet<uint> seen = new HashSet<uint>();
			foreach (ObjectData data in ObjectStore.All)
			{
				if (lines.ContainsKey(data.ObjectId) && !targets.Contains(data.ObjectId) && seen.Add(data.ObjectId))
				{
					queue.Enqueue(data);
				}
			}
			while (queue.Count > 0)
			{
				ObjectData data = queue.Dequeue();
				// A line of no known template is a plain dialogue fragment.
				IArticySubDialog line = IsTemplate(data.PrototypeId) ? Create(data) as IArticySubDialog : new DialogueFragment(new Reference(data.ObjectId));
				if (line != null)
				{
					result.Add(line);
				}
				foreach (uint output in data.Outputs)
				{
					if (lines.ContainsKey(output) && seen.Add(output))
					{
						queue.Enqueue(lines[output]);
					}
				}
			}
			return result;
		}

		#endregion

		#region Helpers

		private static List<ObjectData> Available()
		{
			List<ObjectData> result = new List<ObjectData>();
			lock (sLock)
			{
				List<uint> ids = new List<uint>(sAvailable);
				ids.Sort();
				foreach (uint id in ids)
				{
					ObjectData data = ObjectStore.Find(id);
					if (data != null)
					{
						result.Add(data);
					}
				}
			}
			return result;
		}

		private static List<T> Select<T>(List<ObjectData> objects, bool includeDerived) where T : class, IArticyObject
		{
			Init(false);
			List<T> result = new List<T>();
			foreach (ObjectData data in objects)
			{
				Type type;
				if (sTemplates.TryGetValue(data.PrototypeId, out type) && (type == typeof(T) || (includeDerived && typeof(T).IsAssignableFrom(type))))
				{
					result.Add((T)Create(data));
				}
			}
			return result;
		}

		private static bool IsTemplate(uint templateId)
		{
			Init(false);
			return sTemplates.ContainsKey(templateId);
		}

		/// <summary>
		/// The object as an instance of its template class, or null for no known template.
		/// </summary>
		private static IArticyObject Create(ObjectData data)
		{
			Init(false);
			Type type;
			if (data == null || !sTemplates.TryGetValue(data.PrototypeId, out type))
			{
				return null;
			}
			return (IArticyObject)Activator.CreateInstance(type, new Reference(data.ObjectId));
		}

		#endregion
	}
}
