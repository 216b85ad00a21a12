// Stand-in for UnityEngine.Object: identity, names, Unity-style null for destroyed objects, Destroy/Instantiate/Find.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags
	{
		None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8,
		DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61
	}

	public partial class Object
	{
		static int sNextId;
		int mInstanceId;
		string mName = "";
		internal bool mDestroyed;
		internal bool mDestroyPending;

		/// <summary>
		/// IDs here count up from 1, shared across threads, so every object gets a positive ID.
		/// Unity gives objects created at runtime negative IDs, so only the IDs' distinctness
		/// carries over.
		/// </summary>
		public Object() { mInstanceId = Interlocked.Increment(ref sNextId); }

		public HideFlags hideFlags { get; set; }

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return mName; }
		internal virtual void SetName(string value) { mName = value ?? ""; }

		public int GetInstanceID() { return mInstanceId; }

		internal void NewInstanceId() { mInstanceId = Interlocked.Increment(ref sNextId); }

		public override int GetHashCode() { return mInstanceId; }
		public override bool Equals(object other) { Object o = other as Object; if (o == null && other != null) return false; return this == o; }
		public override string ToString() { return mDestroyed ? "null" : name + " (" + GetType().FullName + ")"; }

		public static bool operator ==(Object x, Object y)
		{
			bool xn = ReferenceEquals(x, null) || x.mDestroyed;
			bool yn = ReferenceEquals(y, null) || y.mDestroyed;
			if (xn || yn) return xn && yn;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object exists) { return !ReferenceEquals(exists, null) && !exists.mDestroyed; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { Runtime.Destroy(obj, t); }
		public static void DestroyImmediate(Object obj) { Runtime.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target) { Runtime.DontDestroyOnLoad(target); }

		public static Object Instantiate(Object original) { return Runtime.Instantiate(original, null, false, Vector3.zero, Quaternion.identity, false); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Runtime.Instantiate(original, null, false, position, rotation, true); }
		public static Object Instantiate(Object original, Transform parent) { return Runtime.Instantiate(original, parent, false, Vector3.zero, Quaternion.identity, false); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object { Object[] all = FindObjectsOfType(typeof(T)); T[] r = new T[all.Length]; for (int i = 0; i < all.Length; i++) r[i] = (T)all[i]; return r; }
		public static Object FindObjectOfType(Type type) { Object[] all = FindObjectsOfType(type); return all.Length > 0 ? all[0] : null; }
		public static Object[] FindObjectsOfType(Type type) { return Runtime.FindObjectsOfType(type); }
	}
}
