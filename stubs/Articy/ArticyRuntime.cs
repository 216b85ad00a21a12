// Stand-in for the articy runtime layer (articy:access: Access, Access.Base, Access.Interop.*, AccessCSAPI; ArticyEngine core: IArticyObject, IReferenceList, ReferenceStrip, ArticyEngine.Structures.Entity): it serves only the objects a host or test puts in Access.ObjectStore.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Access.Interop.Native;

namespace Access
{
	public enum ItemType
	{
		Fragment
	}

	/// <summary>
	/// One object of the story database: ids, names, kind, the template (prototype) it was made
	/// from, its template properties, its outgoing flow connections (target object ids) and the
	/// object it sits in (a dialogue line in its dialogue; EmptyId for none).
	/// </summary>
	public class ObjectData
	{
		public uint ObjectId;
		public string TechnicalName = string.Empty;
		public string Name = string.Empty;
		public ItemType Type;
		public uint PrototypeId;
		public Dictionary<string, object> Properties = new Dictionary<string, object>();
		public List<uint> Outputs = new List<uint>();
		public uint ParentId = Reference.EmptyId;
	}

	/// <summary>
	/// The in-memory story database. It starts empty; a host or a test fills it. Nothing is
	/// invented: an id or name that was not added is not found.
	/// </summary>
	public static class ObjectStore
	{
		static readonly Dictionary<uint, ObjectData> sById = new Dictionary<uint, ObjectData>();
		static readonly Dictionary<string, ObjectData> sByTechnicalName = new Dictionary<string, ObjectData>();

		public static void Add(ObjectData data)
		{
			sById[data.ObjectId] = data;
			if (!string.IsNullOrEmpty(data.TechnicalName))
			{
				sByTechnicalName[data.TechnicalName] = data;
			}
		}

		public static void Clear()
		{
			sById.Clear();
			sByTechnicalName.Clear();
		}

		public static ObjectData Find(uint objectId)
		{
			ObjectData data;
			return sById.TryGetValue(objectId, out data) ? data : null;
		}

		public static ObjectData Find(string technicalName)
		{
			ObjectData data;
			return technicalName != null && sByTechnicalName.TryGetValue(technicalName, out data) ? data : null;
		}

		public static List<ObjectData> All
		{
			get
			{
				List<ObjectData> all = new List<ObjectData>(sById.Values);
				all.Sort((a, b) => a.ObjectId.CompareTo(b.ObjectId));
				return all;
			}
		}
	}

	/// <summary>
	/// A search of the store: Prototypes().With(type, prototypeIds).Execute() finds the objects
	/// of that kind made from one of those templates, in id order.
	/// </summary>
	public class Query
	{
		ItemType mType;
		uint[] mPrototypeIds = new uint[0];

		public List<Reference> Result { get; private set; } = new List<Reference>();

		public Query Prototypes()
		{
			return this;
		}

		public Query With(ItemType type, uint[] prototypeIds)
		{
			mType = type;
			mPrototypeIds = prototypeIds ?? new uint[0];
			return this;
		}

		public void Execute()
		{
			Result = new List<Reference>();
			foreach (ObjectData data in ObjectStore.All)
			{
				if (data.Type == mType && Array.IndexOf(mPrototypeIds, data.PrototypeId) >= 0)
				{
					Result.Add(new Reference(data.ObjectId));
				}
			}
		}
	}
}

namespace Access.Interop.Native
{
	public class Reference
	{
		public const uint EmptyId = uint.MaxValue;

		public Reference(uint objectId)
		{
			ObjectId = objectId;
		}

		public uint ObjectId { get; private set; }

		public override bool Equals(object obj)
		{
			Reference other = obj as Reference;
			return other != null && other.ObjectId == ObjectId;
		}

		public override int GetHashCode() { return ObjectId.GetHashCode(); }
	}
}

namespace Access.Base
{
	public class Reference
	{
		public Reference(Access.Interop.Native.Reference reference)
		{
			Ref = reference ?? new Access.Interop.Native.Reference(Access.Interop.Native.Reference.EmptyId);
		}

		public Access.Interop.Native.Reference Ref { get; private set; }
	}
}

namespace Access.Interop.Lowlevel
{
	// Imported by the game (ArticyData); nothing in it is used.
	internal static class LowlevelNamespace { }
}

namespace AccessCSAPI
{
	// Imported by the game (ProgressBar, DexterDialogApplicationStrategy); nothing in it is used.
	internal static class AccessCSAPINamespace { }
}

namespace ArticyEngine
{
	public interface IArticyObject
	{
		Reference Ref { get; }
	}

	public interface IReferenceList : IEnumerable<Reference>
	{
		int Count { get; }
	}

	public class ReferenceStrip
	{
		readonly ReferenceList mList;

		public ReferenceStrip(IEnumerable<uint> objectIds)
		{
			mList = new ReferenceList();
			if (objectIds != null)
			{
				foreach (uint id in objectIds)
				{
					mList.Items.Add(new Reference(id));
				}
			}
		}

		public IReferenceList List { get { return mList; } }

		public List<Access.Base.Reference> ToManagedList()
		{
			return mList.Items.ConvertAll(r => new Access.Base.Reference(r));
		}

		public List<T> Deserialize<T>()
		{
			ConstructorInfo ctor = typeof(T).GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Reference) }, null);
			if (ctor == null)
			{
				throw new InvalidOperationException(typeof(T) + " has no constructor taking a Reference");
			}
			return mList.Items.ConvertAll(r => (T)ctor.Invoke(new object[] { r }));
		}

		sealed class ReferenceList : IReferenceList
		{
			internal readonly List<Reference> Items = new List<Reference>();
			public int Count { get { return Items.Count; } }
			public IEnumerator<Reference> GetEnumerator() { return Items.GetEnumerator(); }
			IEnumerator IEnumerable.GetEnumerator() { return Items.GetEnumerator(); }
		}
	}
}

namespace ArticyEngine.Structures
{
	/// <summary>
	/// Any object of the store seen through its reference. An id the store does not hold has
	/// empty names and no property.
	/// </summary>
	public class Entity : IArticyObject
	{
		public Entity(Reference reference)
		{
			Ref = reference;
		}

		public Reference Ref { get; private set; }

		Access.ObjectData Data { get { return Ref == null ? null : Access.ObjectStore.Find(Ref.ObjectId); } }

		public string TechnicalName { get { Access.ObjectData d = Data; return d != null ? d.TechnicalName : string.Empty; } }
		public string Name { get { Access.ObjectData d = Data; return d != null ? d.Name : string.Empty; } }

		/// <summary>
		/// The raw value of a template property, or null when there is none.
		/// </summary>
		public object GetProperty(string propertyName)
		{
			Access.ObjectData d = Data;
			object value;
			return d != null && d.Properties.TryGetValue(propertyName, out value) ? value : null;
		}
	}
}
