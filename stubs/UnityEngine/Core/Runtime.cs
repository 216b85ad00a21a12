// Stand-in for the engine's native core: object registry, lifecycle messages by reflection, coroutine and Invoke scheduler,
// deferred destruction, Instantiate cloning, scene loading through the EngineHost registry. Driven by EngineHost.Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.UI;

#pragma warning disable SYSLIB0050 // the serialized-field flags are what Unity's cloning copies by

namespace UnityEngine
{
	internal static class Runtime
	{
		internal enum Phase { None, FixedUpdate, Normal, EndOfFrame }

		internal static readonly List<GameObject> sObjects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
		internal static readonly List<ScriptableObject> sScriptables = new List<ScriptableObject>();
		static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> sInvokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> sTimedDestroys = new List<KeyValuePair<Object, float>>();
		static readonly List<Object> sDestroyQueue = new List<Object>();
		static readonly List<AsyncOperation> sPendingOps = new List<AsyncOperation>();
		static readonly List<Graphic> sDirtyGraphics = new List<Graphic>();
		static readonly List<KeyValuePair<string, bool>> sPendingLoads = new List<KeyValuePair<string, bool>>();
		internal static string sLoadedLevelName = "";
		internal static int sLoadedLevel = -1;
		internal static bool sInFrame;
		static int sSuspendAwake;
		static Phase sPhase = Phase.None;
		static int sPhaseStamp;
		static float sFixedAccumulator;

		class InvokeEntry { public MonoBehaviour Owner; public string Method; public float Due; public float Repeat; }

		// ---- registry ----
		internal static void RegisterGameObject(GameObject go) { sObjects.Add(go); }
		internal static void RegisterScriptableObject(ScriptableObject so)
		{
			sScriptables.Add(so);
			Call(so, "Awake");
			Call(so, "OnEnable");
		}

		internal static IEnumerable<Transform> SelfAndDescendants(Transform t)
		{
			List<Transform> r = new List<Transform>();
			Collect(t, r);
			return r;
		}
		static void Collect(Transform t, List<Transform> r) { r.Add(t); foreach (Transform c in t.mChildren) Collect(c, r); }

		static bool InScene(GameObject go) { return !go.mDestroyed && !go.transform.root.mGameObject.mIsAsset; }

		internal static int RootIndex(Transform t)
		{
			int i = 0;
			foreach (GameObject go in sObjects)
			{
				if (go.transform == t) return i;
				if (go.transform.mParent == null) i++;
			}
			return -1;
		}
		internal static void SetRootIndex(Transform t, int index)
		{
			sObjects.Remove(t.mGameObject);
			int i = 0, pos = sObjects.Count;
			for (int k = 0; k < sObjects.Count; k++)
			{
				if (sObjects[k].transform.mParent != null) continue;
				if (i == index) { pos = k; break; }
				i++;
			}
			sObjects.Insert(pos, t.mGameObject);
		}

		// ---- messages by reflection ----
		static readonly Dictionary<(Type, string, int), MethodInfo> sMethodCache = new Dictionary<(Type, string, int), MethodInfo>();

		internal static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			(Type, string, int) key = (type, name, argCount);
			MethodInfo found;
			lock (sMethodCache)
				if (sMethodCache.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(object) && found == null; t = t.BaseType)
			{
				MethodInfo any = null;
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (n == argCount) { found = m; break; }
					if (argCount >= 0 && n <= 1 && any == null) any = m;
				}
				if (found == null && argCount >= 0 && any != null && (argCount == 1 || any.GetParameters().Length == 0)) found = any;
			}
			lock (sMethodCache) sMethodCache[key] = found;
			return found;
		}

		internal static object Call(Object target, string name, params object[] args)
		{
			MethodInfo m = FindMethod(target.GetType(), name, args.Length);
			if (m == null) return null;
			return CallMethod(target, m, args);
		}

		static object CallMethod(object target, MethodInfo m, object[] args)
		{
			int n = m.GetParameters().Length;
			object[] a = n == args.Length ? args : (n == 0 ? new object[0] : new object[] { args.Length > 0 ? args[0] : null });
			try { return m.Invoke(target, a); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return null;
		}

		internal static bool SendMessageTo(GameObject go, string methodName, object value)
		{
			bool any = false;
			foreach (Component c in go.mComponents.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.mDestroyed) continue;
				MethodInfo m = FindMethod(mb.GetType(), methodName, value == null ? 0 : 1) ?? FindMethod(mb.GetType(), methodName, 1);
				if (m == null) continue;
				any = true;
				CallMethod(mb, m, value == null && m.GetParameters().Length == 0 ? new object[0] : new object[] { value });
			}
			return any;
		}

		// ---- components and activation ----
		internal static Component AddComponent(GameObject go, Type type)
		{
			if (go.mDestroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("AddComponent asking for invalid type " + type);
				return null;
			}
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (type == typeof(RectTransform) && !(go.mTransform is RectTransform)) return SwapToRectTransform(go);
				return go.mTransform;
			}
			// Asking for a second component of a type marked DisallowMultipleComponent gives null
			// here and logs nothing, unlike Unity, which also reports that the component can't be
			// added.
			if (type.IsDefined(typeof(DisallowMultipleComponent), true) && go.GetComponent(type) != null) return null;
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && go.GetComponent(req) == null) AddComponent(go, req);
			Component c = (Component)RuntimeHelpers.GetUninitializedObject(type);
			c.mGameObject = go;
			go.mComponents.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) sBehaviours.Add(mb);
			ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			try { if (ctor != null) ctor.Invoke(c, null); else InitObjectFields(c); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			if (mb != null && sSuspendAwake == 0) Activate(mb);
			return c;
		}

		// Objects made without their constructor still need Object's own field set up.
		static void InitObjectFields(Object o) { o.NewInstanceId(); }

		internal static RectTransform SwapToRectTransform(GameObject go)
		{
			Transform old = go.mTransform;
			RectTransform rt = (RectTransform)Activator.CreateInstance(typeof(RectTransform), true);
			rt.mGameObject = go;
			rt.CopyLocalFrom(old);
			rt.mParent = old.mParent;
			if (old.mParent != null) old.mParent.mChildren[old.mParent.mChildren.IndexOf(old)] = rt;
			foreach (Transform ch in old.mChildren) { ch.mParent = rt; rt.mChildren.Add(ch); }
			old.mChildren.Clear();
			go.mComponents[go.mComponents.IndexOf(old)] = rt;
			go.mTransform = rt;
			old.mDestroyed = true;
			return rt;
		}

		static void Activate(MonoBehaviour mb)
		{
			if (mb.mDestroyed || !mb.mGameObject.activeInHierarchy) return;
			if (!mb.mAwoken)
			{
				mb.mAwoken = true;
				Call(mb, "Awake");
			}
			if (!mb.mDestroyed && mb.mEnabled && !mb.mOnEnableCalled && mb.mGameObject.activeInHierarchy)
			{
				mb.mOnEnableCalled = true;
				Call(mb, "OnEnable");
			}
		}

		static void Deactivate(MonoBehaviour mb, bool stopCoroutines)
		{
			if (mb.mOnEnableCalled)
			{
				mb.mOnEnableCalled = false;
				Call(mb, "OnDisable");
			}
			if (stopCoroutines) StopAllCoroutines(mb);
		}

		internal static void RefreshActivation(GameObject go)
		{
			if (sSuspendAwake > 0) return;
			foreach (Transform t in SelfAndDescendants(go.mTransform))
			{
				bool active = t.mGameObject.activeInHierarchy;
				foreach (Component c in t.mGameObject.mComponents.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.mDestroyed) continue;
					if (active) Activate(mb);
					else Deactivate(mb, true);
				}
			}
		}

		internal static void RefreshBehaviour(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || mb.mDestroyed || sSuspendAwake > 0 || !mb.mGameObject.activeInHierarchy) return;
			if (mb.mEnabled) Activate(mb);
			else Deactivate(mb, false);
		}

		internal static void OnParentChanged(Transform t) { RefreshActivation(t.mGameObject); }

		// ---- destruction ----
		internal static void Destroy(Object obj, float t)
		{
			if (ReferenceEquals(obj, null) || obj.mDestroyed) return;
			if (t > 0f) { sTimedDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); return; }
			if (obj.mDestroyPending) return;
			obj.mDestroyPending = true;
			sDestroyQueue.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.mDestroyed) return;
			GameObject go = obj as GameObject;
			if (go != null) { DestroyGameObject(go); return; }
			Component c = obj as Component;
			if (c != null)
			{
				if (c is Transform) { Debug.LogError("Destroying the transform component is not allowed; destroy the GameObject instead."); return; }
				DestroyComponent(c);
				return;
			}
			ScriptableObject so = obj as ScriptableObject;
			if (so != null)
			{
				Call(so, "OnDisable");
				Call(so, "OnDestroy");
				sScriptables.Remove(so);
			}
			obj.mDestroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				Deactivate(mb, true);
				if (mb.mAwoken) Call(mb, "OnDestroy");
				CancelInvoke(mb, null);
				sBehaviours.Remove(mb);
			}
			c.mDestroyed = true;
			if (c.mGameObject != null) c.mGameObject.mComponents.Remove(c);
		}

		static void DestroyGameObject(GameObject go)
		{
			List<Transform> all = (List<Transform>)SelfAndDescendants(go.mTransform);
			foreach (Transform t in all)
				foreach (Component c in t.mGameObject.mComponents.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb.mDestroyed) Deactivate(mb, true);
				}
			foreach (Transform t in all)
				foreach (Component c in t.mGameObject.mComponents.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.mDestroyed) continue;
					if (mb.mAwoken) Call(mb, "OnDestroy");
					CancelInvoke(mb, null);
					StopAllCoroutines(mb);
				}
			if (go.mTransform.mParent != null) go.mTransform.mParent.mChildren.Remove(go.mTransform);
			go.mTransform.mParent = null;
			foreach (Transform t in all)
			{
				GameObject g = t.mGameObject;
				foreach (Component c in g.mComponents)
				{
					c.mDestroyed = true;
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null) sBehaviours.Remove(mb);
				}
				g.mDestroyed = true;
				sObjects.Remove(g);
			}
		}

		internal static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target is Component ? ((Component)target).mGameObject : null);
			// Called on a child, this stub marks the child's root as kept across loads, unlike
			// Unity, which only accepts root objects (or components on them) and warns without
			// keeping anything otherwise.
			if (go != null) go.transform.root.mGameObject.mDontDestroyOnLoad = true;
		}

		// ---- find ----
		internal static Object[] FindObjectsOfType(Type type)
		{
			List<Object> r = new List<Object>();
			if (typeof(GameObject).IsAssignableFrom(type))
			{
				foreach (GameObject go in sObjects) if (InScene(go) && go.activeInHierarchy) r.Add(go);
			}
			else if (typeof(Component).IsAssignableFrom(type) || type.IsInterface || type == typeof(Object))
			{
				foreach (GameObject go in sObjects)
					if (InScene(go) && go.activeInHierarchy)
						foreach (Component c in go.mComponents)
							if (!c.mDestroyed && type.IsInstanceOfType(c)) r.Add(c);
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(Object))
				foreach (ScriptableObject so in sScriptables) if (!so.mDestroyed && type.IsInstanceOfType(so)) r.Add(so);
			return r.ToArray();
		}

		internal static GameObject FindGameObject(string name)
		{
			if (name == null) return null;
			bool rootOnly = name.StartsWith("/");
			string[] path = name.Trim('/').Split('/');
			foreach (GameObject go in sObjects.ToArray())
			{
				if (!InScene(go) || !go.activeInHierarchy) continue;
				Transform t = go.transform;
				bool match = true;
				for (int i = path.Length - 1; i >= 0; i--, t = t.mParent)
					if (t == null || t.mGameObject.name != path[i]) { match = false; break; }
				if (match && (!rootOnly || t == null)) return go;
			}
			return null;
		}

		internal static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> r = new List<GameObject>();
			foreach (GameObject go in sObjects) if (InScene(go) && go.activeInHierarchy && go.CompareTag(tag)) r.Add(go);
			return r.ToArray();
		}

		// ---- Instantiate ----
		internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3 position, Quaternion rotation, bool usePosRot)
		{
			if (ReferenceEquals(original, null) || original.mDestroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original is Component ? ((Component)original).mGameObject : null);
			if (srcGo == null) return CloneAsset(original);

			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject top;
			sSuspendAwake++;
			try
			{
				top = CloneTree(srcGo, null, map, pairs);
				top.name = srcGo.name + "(Clone)";
				foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);
				if (parent != null) top.transform.SetParent(parent, worldStays);
				if (usePosRot) { top.transform.position = position; top.transform.rotation = rotation; }
			}
			finally { sSuspendAwake--; }
			RefreshActivation(top);
			if (original is GameObject) return top;
			Object clone;
			return map.TryGetValue(original, out clone) ? clone : null;
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = new GameObject(src.name);
			go.mActiveSelf = src.mActiveSelf;
			go.layer = src.layer;
			go.tag = src.tag;
			if (src.mTransform is RectTransform) { SwapToRectTransform(go); ((RectTransform)go.mTransform).CopyRectFrom((RectTransform)src.mTransform); }
			go.mTransform.CopyLocalFrom(src.mTransform);
			map[src] = go;
			map[src.mTransform] = go.mTransform;
			if (parent != null) { go.mTransform.mParent = parent; parent.mChildren.Add(go.mTransform); }
			foreach (Component c in src.mComponents)
			{
				if (c is Transform || c.mDestroyed) continue;
				Component n = AddComponent(go, c.GetType());
				if (n == null) continue;
				map[c] = n;
				pairs.Add(new KeyValuePair<Component, Component>(c, n));
			}
			foreach (Transform ch in src.mTransform.mChildren) CloneTree(ch.mGameObject, go.mTransform, map, pairs);
			return go;
		}

		static readonly Type[] sBookkeeping = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform), typeof(ScriptableObject) };

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			Behaviour sb = src as Behaviour;
			if (sb != null) ((Behaviour)dst).mEnabled = sb.mEnabled;
			for (Type t = src.GetType(); t != null && Array.IndexOf(sBookkeeping, t) < 0 && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
					bool engine = t.Assembly == typeof(Object).Assembly;
					if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
					object v = f.GetValue(src);
					bool ok;
					object copy = CopyValue(v, f.FieldType, map, engine, 0, out ok);
					if (ok) f.SetValue(dst, copy);
				}
			ISerializationCallbackReceiver r = dst as ISerializationCallbackReceiver;
			if (r != null) { try { r.OnAfterDeserialize(); } catch (Exception e) { Debug.LogException(e); } }
		}

		static object CopyValue(object v, Type declared, Dictionary<Object, Object> map, bool engine, int depth, out bool ok)
		{
			ok = true;
			if (v == null) return null;
			Object uo = v as Object;
			if (uo != null) { Object m; return map.TryGetValue(uo, out m) ? m : uo; }
			Type t = v.GetType();
			// Every struct is copied whole here, whether or not its type is marked Serializable,
			// unlike Unity, which only copies a custom struct field on Instantiate when the struct
			// type is serializable.
			if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
			// Nesting is cut off sooner here than in Unity's serializer, whose limit is ten
			// levels; past the cutoff an engine type keeps sharing the value, and a script field
			// is left as its own initializer made it.
			if (depth > 7) { ok = engine; return engine ? v : null; }
			Array arr = v as Array;
			if (arr != null && arr.Rank == 1)
			{
				Array n = Array.CreateInstance(t.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) { bool eok; object e = CopyValue(arr.GetValue(i), t.GetElementType(), map, engine, depth + 1, out eok); if (eok) n.SetValue(e, i); }
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList src = (IList)v, n = (IList)Activator.CreateInstance(t);
				Type et = t.GetGenericArguments()[0];
				foreach (object e in src) { bool eok; object c = CopyValue(e, et, map, engine, depth + 1, out eok); n.Add(eok ? c : null); }
				return n;
			}
			if ((t.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Delegate).IsAssignableFrom(t))
			{
				object n;
				try { n = Activator.CreateInstance(t, true); } catch (MissingMethodException) { n = RuntimeHelpers.GetUninitializedObject(t); }
				for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
					foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
						if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
						bool fok;
						object c = CopyValue(f.GetValue(v), f.FieldType, map, engine, depth + 1, out fok);
						if (fok) f.SetValue(n, c);
					}
				return n;
			}
			// Not serializable data: an engine component shares it, a script keeps what its own initializer made.
			ok = engine;
			return v;
		}

		static Object CloneAsset(Object original)
		{
			ScriptableObject so = original as ScriptableObject;
			if (so != null)
			{
				ScriptableObject n = (ScriptableObject)RuntimeHelpers.GetUninitializedObject(original.GetType());
				n.NewInstanceId();
				ConstructorInfo ctor = original.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				if (ctor != null) ctor.Invoke(n, null);
				CopyFields(so, n, new Dictionary<Object, Object>());
				n.name = so.name + "(Clone)";
				RegisterScriptableObject(n);
				return n;
			}
			// Any other asset is copied shallowly by MemberwiseClone, so its reference-typed
			// fields stay shared with the original, unlike Unity, where an instantiated asset such
			// as a material is an independent native object.
			Object copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
			copy.NewInstanceId();
			copy.name = original.name + "(Clone)";
			return copy;
		}

		// ---- bundle placeholders ----
		static readonly Dictionary<string, Type> sBehaviourTypes = new Dictionary<string, Type>();

		static Type FindBehaviourType(string name)
		{
			Type found;
			if (sBehaviourTypes.TryGetValue(name, out found)) return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types)
					if (t != null && t.Name == name && typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters) { found = t; break; }
				if (found != null) break;
			}
			sBehaviourTypes[name] = found;
			return found;
		}

		internal static Object MakePlaceholder(string name, Type type, string text)
		{
			if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject go = new GameObject(name);
				go.mIsAsset = true;
				Type bt = FindBehaviourType(name);
				if (bt != null) go.AddComponent(bt);
				if (type == typeof(Object) || type == typeof(GameObject)) return go;
				Component c = go.GetComponent(type);
				if (c == null) DestroyNow(go);
				return c;
			}
			if (typeof(Texture).IsAssignableFrom(type) && type.IsAssignableFrom(typeof(Texture2D)))
			{
				Texture2D tex = new Texture2D(1, 1);
				tex.name = name;
				return tex;
			}
			if (type == typeof(TextAsset))
			{
				TextAsset ta = new TextAsset(text ?? "");
				ta.name = name;
				return ta;
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
			{
				ScriptableObject so = ScriptableObject.CreateInstance(type);
				so.name = name;
				return so;
			}
			if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
			{
				Object o = (Object)Activator.CreateInstance(type);
				o.name = name;
				return o;
			}
			return null;
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
			if (owner.mDestroyed || !owner.mGameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine();
			c.mOwner = owner;
			c.mRoutine = routine;
			c.mMethodName = methodName;
			c.mStack.Push(routine);
			sCoroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static Coroutine StartCoroutineByName(MonoBehaviour owner, string methodName, object value)
		{
			MethodInfo m = FindMethod(owner.GetType(), methodName, value == null ? 0 : 1) ?? FindMethod(owner.GetType(), methodName, 1);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			// A method that is no coroutine is called once, as the engine does.
			IEnumerator e = CallMethod(owner, m, m.GetParameters().Length == 0 ? new object[0] : new object[] { value }) as IEnumerator;
			return e == null ? null : StartCoroutine(owner, e, methodName);
		}

		static bool OwnerAlive(Coroutine c) { return !c.mOwner.mDestroyed && c.mOwner.mGameObject.activeInHierarchy; }

		static void Advance(Coroutine c)
		{
			while (true)
			{
				if (c.mDone || c.mKilled) return;
				if (!OwnerAlive(c)) { Kill(c); return; }
				IEnumerator top = c.mStack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Kill(c); return; }
				if (c.mDone || c.mKilled) return;
				if (!moved)
				{
					c.mStack.Pop();
					if (c.mStack.Count == 0) { Finish(c); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator && !(y is CustomYieldInstruction)) { c.mStack.Push((IEnumerator)y); continue; }
				c.mWait = y;
				c.mYieldFrame = sInFrame ? Time.frameCount : Time.frameCount - 1;
				c.mYieldStamp = sPhaseStamp;
				WaitForSeconds ws = y as WaitForSeconds;
				if (ws != null) c.mWaitUntil = Time.time + ws.mSeconds;
				return;
			}
		}

		static void Finish(Coroutine c)
		{
			c.mDone = true;
			sCoroutines.Remove(c);
			foreach (Coroutine p in sCoroutines.ToArray())
				if (p.mWait == c && !p.mDone && !p.mKilled) { p.mWait = null; Advance(p); }
		}

		static void Kill(Coroutine c)
		{
			c.mKilled = true;
			sCoroutines.Remove(c);
		}

		static bool IsReady(Coroutine c)
		{
			object w = c.mWait;
			if (w is WaitForEndOfFrame) return sPhase == Phase.EndOfFrame && c.mYieldStamp < sPhaseStamp;
			if (w is WaitForFixedUpdate) return sPhase == Phase.FixedUpdate && c.mYieldStamp < sPhaseStamp;
			if (sPhase != Phase.Normal) return false;
			if (w is Coroutine) return ((Coroutine)w).mDone;
			if (c.mYieldFrame >= Time.frameCount) return false;
			if (w is WaitForSeconds) return Time.time >= c.mWaitUntil;
			if (w is WWW) return ((WWW)w).isDone;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			if (w is CustomYieldInstruction) return !((CustomYieldInstruction)w).keepWaiting;
			return true;
		}

		static void RunCoroutines(Phase phase)
		{
			sPhase = phase;
			sPhaseStamp++;
			foreach (Coroutine c in sCoroutines.ToArray())
			{
				if (c.mDone || c.mKilled) continue;
				if (!OwnerAlive(c)) { Kill(c); continue; }
				if (IsReady(c)) { c.mWait = null; Advance(c); }
			}
			sPhase = Phase.None;
		}

		internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine c in sCoroutines.ToArray()) if (c.mOwner == (object)owner && c.mRoutine == routine) Kill(c);
		}
		internal static void StopCoroutine(MonoBehaviour owner, Coroutine routine)
		{
			if (routine != null && routine.mOwner == (object)owner) Kill(routine);
		}
		internal static void StopCoroutine(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine c in sCoroutines.ToArray()) if (c.mOwner == (object)owner && c.mMethodName == methodName) Kill(c);
		}
		internal static void StopAllCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in sCoroutines.ToArray()) if (c.mOwner == (object)owner) Kill(c);
		}

		// ---- Invoke ----
		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			sInvokes.Add(new InvokeEntry { Owner = owner, Method = method, Due = Time.time + time, Repeat = repeat });
		}
		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			sInvokes.RemoveAll(e => e.Owner == (object)owner && (method == null || e.Method == method));
		}
		static void RunInvokes()
		{
			foreach (InvokeEntry e in sInvokes.ToArray())
			{
				if (!sInvokes.Contains(e)) continue;
				if (e.Owner.mDestroyed) { sInvokes.Remove(e); continue; }
				if (Time.time < e.Due) continue;
				if (e.Repeat > 0f) e.Due += e.Repeat; else sInvokes.Remove(e);
				MethodInfo m = FindMethod(e.Owner.GetType(), e.Method, 0);
				if (m == null) Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
				else CallMethod(e.Owner, m, new object[0]);
			}
		}

		// ---- graphics ----
		internal static void MarkGraphicDirty(Graphic g) { if (!sDirtyGraphics.Contains(g)) sDirtyGraphics.Add(g); }
		static void RebuildGraphics()
		{
			Graphic[] dirty = sDirtyGraphics.ToArray();
			sDirtyGraphics.Clear();
			foreach (Graphic g in dirty)
			{
				if (g.mDestroyed || !g.isActiveAndEnabled) { if (!g.mDestroyed) sDirtyGraphics.Add(g); continue; }
				try { g.RebuildNow(); } catch (Exception e) { Debug.LogException(e); }
			}
		}

		// ---- scenes ----
		internal static void AddPendingOperation(AsyncOperation op) { sPendingOps.Add(op); }

		internal static void LoadLevel(string name, bool additive)
		{
			if (sInFrame) sPendingLoads.Add(new KeyValuePair<string, bool>(name, additive));
			else DoLoad(name, additive);
		}

		internal static AsyncOperation LoadLevelAsync(string name, bool additive)
		{
			AsyncOperation op = new AsyncOperation();
			op.CompleteNextFrame(() => DoLoad(name, additive));
			return op;
		}

		internal static void DoLoad(string name, bool additive)
		{
			Action build = EngineHost.SceneBuilder(name);
			// A scene with no builder still unloads the current objects and counts as loaded,
			// unlike Unity, which logs an error for a scene missing from the build settings and
			// loads nothing.
			if (build == null) Debug.LogWarning("Scene '" + name + "' has no builder registered; it loads empty.");
			if (!additive)
			{
				foreach (GameObject go in sObjects.ToArray())
					if (!go.mDestroyed && go.transform.mParent == null && !go.mDontDestroyOnLoad && !go.mIsAsset) DestroyNow(go);
				Time.sLevelLoadTime = Time.time;
			}
			int before = sObjects.Count;
			sSuspendAwake++;
			try { if (build != null) build(); }
			catch (Exception e) { Debug.LogException(e); }
			finally { sSuspendAwake--; }
			List<GameObject> made = new List<GameObject>();
			for (int i = before; i < sObjects.Count; i++) made.Add(sObjects[i]);
			foreach (GameObject go in made)
				if (!go.mDestroyed) RefreshActivation(go);
			if (!additive)
			{
				sLoadedLevelName = name;
				sLoadedLevel = EngineHost.SceneIndex(name);
				foreach (MonoBehaviour mb in sBehaviours.ToArray())
					if (!mb.mDestroyed && mb.isActiveAndEnabled) Call(mb, "OnLevelWasLoaded", sLoadedLevel);
			}
		}

		internal static void Quit()
		{
			foreach (MonoBehaviour mb in sBehaviours.ToArray())
				if (!mb.mDestroyed && mb.mGameObject.activeInHierarchy) Call(mb, "OnApplicationQuit");
			PlayerPrefs.Save();
			EngineHost.QuitRequested = true;
		}

		internal static void Broadcast(string message, object arg)
		{
			foreach (MonoBehaviour mb in sBehaviours.ToArray())
				if (!mb.mDestroyed && mb.isActiveAndEnabled) Call(mb, message, arg);
		}

		// ---- the frame ----
		internal static bool HasPendingWork { get { return WWW.AnyPending || sPendingOps.Count > 0; } }

		internal static void Step(float frameDelta)
		{
			sInFrame = true;
			try
			{
				Time.sUnscaledDeltaTime = frameDelta;
				Time.sDeltaTime = frameDelta * Time.timeScale;
				Time.sSmoothDeltaTime = Time.sSmoothDeltaTime == 0f ? Time.sDeltaTime : Time.sSmoothDeltaTime * 0.8f + Time.sDeltaTime * 0.2f;

				foreach (AsyncOperation op in sPendingOps.ToArray()) if (op.TryFinish()) sPendingOps.Remove(op);

				foreach (KeyValuePair<Object, float> d in sTimedDestroys.ToArray())
					if (Time.time >= d.Value) { sTimedDestroys.Remove(d); Destroy(d.Key, 0f); }

				for (int pass = 0; pass < 100; pass++)
				{
					bool any = false;
					foreach (MonoBehaviour mb in sBehaviours.ToArray())
					{
						if (mb.mDestroyed || mb.mStarted || !mb.mAwoken || !mb.isActiveAndEnabled) continue;
						any = true;
						mb.mStarted = true;
						IEnumerator e = Call(mb, "Start") as IEnumerator;
						if (e != null && !mb.mDestroyed) StartCoroutine(mb, e, "Start");
					}
					if (!any) break;
				}

				sFixedAccumulator += Time.sDeltaTime;
				int fixedSteps = 0;
				// Catch-up is capped at ten fixed steps per frame, and any time left over is
				// dropped, unlike Unity, which bounds the catch-up by Time.maximumDeltaTime
				// instead of by a step count.
				while (sFixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f && fixedSteps < 10)
				{
					sFixedAccumulator -= Time.fixedDeltaTime;
					fixedSteps++;
					CallAll("FixedUpdate");
					RunCoroutines(Phase.FixedUpdate);
				}
				if (fixedSteps == 10) sFixedAccumulator = 0f;

				CallAll("Update");
				RunCoroutines(Phase.Normal);
				RunInvokes();
				Animation.SendDueEvents();
				CallAll("LateUpdate");
				RebuildGraphics();
				RunCoroutines(Phase.EndOfFrame);

				for (int pass = 0; pass < 100 && sDestroyQueue.Count > 0; pass++)
				{
					Object[] q = sDestroyQueue.ToArray();
					sDestroyQueue.Clear();
					foreach (Object o in q) { o.mDestroyPending = false; DestroyNow(o); }
				}

				while (sPendingLoads.Count > 0)
				{
					KeyValuePair<string, bool> l = sPendingLoads[0];
					sPendingLoads.RemoveAt(0);
					DoLoad(l.Key, l.Value);
				}
			}
			finally
			{
				Time.sTime += Time.sDeltaTime;
				Time.sUnscaledTime += frameDelta;
				Time.sFrameCount++;
				sInFrame = false;
			}
		}

		static void CallAll(string message)
		{
			foreach (MonoBehaviour mb in sBehaviours.ToArray())
			{
				if (mb.mDestroyed || !mb.mStarted || !mb.isActiveAndEnabled) continue;
				MethodInfo m = FindMethod(mb.GetType(), message, 0);
				if (m != null) CallMethod(mb, m, new object[0]);
			}
		}

		internal static void ResetAll()
		{
			foreach (GameObject go in sObjects.ToArray())
				if (!go.mDestroyed && go.transform.mParent == null)
				{
					try { DestroyNow(go); } catch (Exception e) { Debug.LogException(e); }
				}
			foreach (ScriptableObject so in sScriptables.ToArray()) DestroyNow(so);
			sObjects.Clear();
			sBehaviours.Clear();
			sScriptables.Clear();
			sCoroutines.Clear();
			sInvokes.Clear();
			sTimedDestroys.Clear();
			sDestroyQueue.Clear();
			sPendingOps.Clear();
			sDirtyGraphics.Clear();
			sPendingLoads.Clear();
			sLoadedLevelName = "";
			sLoadedLevel = -1;
			sSuspendAwake = 0;
			sFixedAccumulator = 0f;
			sInFrame = false;
		}

		internal static IList<UIVertex> GraphicVertices(Graphic g) { return g.mVertices.AsReadOnly(); }
	}
}
