// Stand-in for UnityEngine.GameObject: a named, tagged, activatable holder of components with a transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed partial class GameObject : Object
	{
		internal readonly List<Component> mComponents = new List<Component>();
		internal Transform mTransform;
		internal bool mActiveSelf = true;
		internal bool mDontDestroyOnLoad;
		int mLayer;
		string mTag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, null) { }
		public GameObject(string name, params Type[] components)
		{
			base.SetName(name);
			Runtime.RegisterGameObject(this);
			mTransform = Transform.Create();
			mTransform.mGameObject = this;
			mComponents.Add(mTransform);
			if (components != null)
				foreach (Type t in components) AddComponent(t);
		}

		// An asset (a bundle placeholder) is outside the scene: never active in the hierarchy, never found, kept on level loads.
		internal bool mIsAsset;

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return mTransform; } }
		public bool activeSelf { get { return mActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				if (mDestroyed || !mActiveSelf || mIsAsset) return false;
				Transform p = mTransform.mParent;
				return p == null || p.mGameObject.activeInHierarchy;
			}
		}
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		/// <summary>
		/// Any int is stored as the layer here, while Unity logs an error for a layer outside 0 to
		/// 31 and keeps the old one.
		/// </summary>
		public int layer { get { return mLayer; } set { mLayer = value; } }
		/// <summary>
		/// Any tag string is accepted here, and null or empty becomes "Untagged", while Unity
		/// throws when a tag is not defined in the project's tag list.
		/// </summary>
		public string tag { get { return mTag; } set { mTag = string.IsNullOrEmpty(value) ? "Untagged" : value; } }
		public bool CompareTag(string tag) { return mTag == tag; }

		public void SetActive(bool value)
		{
			if (mActiveSelf == value) return;
			mActiveSelf = value;
			Runtime.RefreshActivation(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType) { return Runtime.AddComponent(this, componentType); }

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in mComponents)
				if (!c.mDestroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (Component c in mComponents)
				if (!c.mDestroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
			return null;
		}
		public T[] GetComponents<T>() { return Cast<T>(GetComponents(typeof(T))); }
		public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
		public Component[] GetComponents(Type type)
		{
			List<Component> r = new List<Component>();
			foreach (Component c in mComponents)
				if (!c.mDestroyed && type.IsInstanceOfType(c)) r.Add(c);
			return r.ToArray();
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			Component[] all = GetComponentsInChildren(type, includeInactive);
			return all.Length > 0 ? all[0] : null;
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Cast<T>(GetComponentsInChildren(typeof(T), includeInactive)); }
		public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> r = new List<Component>();
			CollectInChildren(this, type, includeInactive, r);
			return r.ToArray();
		}
		static void CollectInChildren(GameObject go, Type type, bool includeInactive, List<Component> r)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			foreach (Component c in go.mComponents)
				if (!c.mDestroyed && type.IsInstanceOfType(c)) r.Add(c);
			foreach (Transform child in go.mTransform.mChildren.ToArray())
				CollectInChildren(child.mGameObject, type, includeInactive, r);
		}

		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		public Component GetComponentInParent(Type type)
		{
			for (Transform t = mTransform; t != null; t = t.mParent)
			{
				if (!t.mGameObject.activeInHierarchy) continue;
				Component c = t.mGameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}

		internal static T[] Cast<T>(Component[] a) { T[] r = new T[a.Length]; for (int i = 0; i < a.Length; i++) r[i] = (T)(object)a[i]; return r; }

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Runtime.SendMessageTo(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool any = false;
			for (Transform t = mTransform; t != null; t = t.mParent)
				any |= Runtime.SendMessageTo(t.mGameObject, methodName, value);
			if (!any && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool any = false;
			foreach (Transform t in Runtime.SelfAndDescendants(mTransform))
				if (t.mGameObject.activeInHierarchy)
					any |= Runtime.SendMessageTo(t.mGameObject, methodName, parameter);
			if (!any && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name) { return Runtime.FindGameObject(name); }
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag) { GameObject[] all = FindGameObjectsWithTag(tag); return all.Length > 0 ? all[0] : null; }
		/// <summary>
		/// An undefined tag simply finds nothing here, while Unity throws for a tag that is not
		/// defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Runtime.FindGameObjectsWithTag(tag); }
	}
}
