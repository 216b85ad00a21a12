// Stand-in for UnityEngine.Component, Behaviour, MonoBehaviour and ScriptableObject.
using System;
using System.Collections;

namespace UnityEngine
{
	public partial class Component : Object
	{
		internal GameObject mGameObject;

		public GameObject gameObject { get { return mGameObject; } }
		public Transform transform { get { return mGameObject != null ? mGameObject.mTransform : null; } }
		public string tag { get { return mGameObject.tag; } set { mGameObject.tag = value; } }
		public bool CompareTag(string tag) { return mGameObject.CompareTag(tag); }

		internal override string GetName() { return mGameObject != null ? mGameObject.name : base.GetName(); }
		internal override void SetName(string value) { if (mGameObject != null) mGameObject.name = value; else base.SetName(value); }

		public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return mGameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return mGameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return mGameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return mGameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return mGameObject.GetComponentInParent<T>(); }

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { mGameObject.SendMessageUpwards(methodName, value, options); }
	}

	public partial class Behaviour : Component
	{
		internal bool mEnabled = true;
		public bool enabled
		{
			get { return mEnabled; }
			set { if (mEnabled == value) return; mEnabled = value; Runtime.RefreshBehaviour(this); }
		}
		public bool isActiveAndEnabled { get { return mEnabled && mGameObject != null && mGameObject.activeInHierarchy; } }
	}

	public partial class MonoBehaviour : Behaviour
	{
		internal bool mAwoken, mStarted, mOnEnableCalled;


		public Coroutine StartCoroutine(IEnumerator routine) { return Runtime.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value) { return Runtime.StartCoroutineByName(this, methodName, value); }
		public void StopCoroutine(IEnumerator routine) { Runtime.StopCoroutine(this, routine); }
		public void StopCoroutine(Coroutine routine) { Runtime.StopCoroutine(this, routine); }
		public void StopCoroutine(string methodName) { Runtime.StopCoroutine(this, methodName); }
		public void StopAllCoroutines() { Runtime.StopAllCoroutines(this); }

		public void Invoke(string methodName, float time) { Runtime.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Runtime.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke(string methodName) { Runtime.CancelInvoke(this, methodName); }

		public static void print(object message) { Debug.Log(message); }
	}

	public partial class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			Runtime.RegisterScriptableObject(so);
			return so;
		}
	}
}
