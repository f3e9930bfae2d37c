// Stand-in for the engine's player loop, with the host-side hooks that the engine's editor and
// scene files would give: a scene registry, a prefab registry, frame stepping and the object
// lifecycle (Awake, OnEnable, Start, FixedUpdate, Update, coroutines, OnDisable, OnDestroy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly HashSet<GameObject> kept = new HashSet<GameObject>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
		static readonly Dictionary<string, Type> artPrefixes = new Dictionary<string, Type>();
		static readonly Dictionary<string, MethodInfo> messageCache = new Dictionary<string, MethodInfo>();
		static int assetDepth;
		static int sceneBuildDepth;
		static string pendingScene;

		/// <summary>The scene last loaded.</summary>
		public static string SceneName { get; private set; }

		/// <summary>Exceptions thrown by scripts; the engine logs them and goes on, as the real one does.</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		/// <summary>Set once Application.Quit was called.</summary>
		public static bool QuitRequested { get; internal set; }

		internal static bool BuildingAsset { get { return assetDepth > 0; } }

		internal static int Frame { get; private set; }

		#region Host hooks

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		/// <summary>A prefab for Resources.Load, built on first use as an asset outside the scene.</summary>
		public static void RegisterPrefab(string path, Func<GameObject> build) { prefabBuilders[path] = build; }

		/// <summary>Art under this path prefix is a blank placeholder of the given type.</summary>
		public static void RegisterArt(string pathPrefix, Type type) { artPrefixes[pathPrefix] = type; }

		/// <summary>Objects made inside build are assets: kept out of the scene and never awoken.</summary>
		public static GameObject BuildAsset(Func<GameObject> build)
		{
			assetDepth++;
			try { return build(); }
			finally { assetDepth--; }
		}

		/// <summary>Ends the scene's objects (not those kept across loads) and builds the named scene now.</summary>
		public static void LoadScene(string name)
		{
			Action build;
			if (!scenes.TryGetValue(name, out build))
			{
				Debug.LogError("Scene '" + name + "' is not there: no scene of that name is registered.");
				return;
			}
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parent == null && !kept.Contains(go)) DestroyNow(go);
			SceneName = name;
			sceneBuildDepth++;
			try { build(); }
			finally { sceneBuildDepth--; }
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parent == null && go.activeInHierarchy) AwakenTree(go);
		}

		/// <summary>Runs one frame of deltaTime game seconds.</summary>
		public static void Step(float deltaTime)
		{
			// What the host did between frames (a click, a load) ended the last frame: its destroys land first.
			FlushDestroyed();
			Frame++;
			Time.Advance(deltaTime);

			List<MonoBehaviour> behaviours = LiveBehaviours();
			foreach (MonoBehaviour mb in behaviours)
			{
				if (mb.started || !IsLive(mb)) continue;
				mb.started = true;
				SendMessage(mb, "Start");
			}
			behaviours = LiveBehaviours();
			// FixedUpdate is sent exactly once per step, whatever deltaTime is, while the engine
			// calls it on its fixed timestep, so zero, one or several times in a frame.
			foreach (MonoBehaviour mb in behaviours)
				if (mb.started && IsLive(mb)) SendMessage(mb, "FixedUpdate");
			foreach (MonoBehaviour mb in behaviours)
				if (mb.started && IsLive(mb)) SendMessage(mb, "Update");

			// No LateUpdate is sent anywhere in this loop, while the engine calls it every frame
			// after Update and after the coroutines that resume after Update.
			RunCoroutines(false);
			RunCoroutines(true);
			FlushDestroyed();

			if (pendingScene != null)
			{
				string name = pendingScene;
				pendingScene = null;
				LoadScene(name);
			}
			Input.EndFrame();
		}

		/// <summary>Ends every object and coroutine, kept ones too, and forgets the loaded scene.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
			objects.Clear();
			kept.Clear();
			destroyQueue.Clear();
			coroutines.Clear();
			Exceptions.Clear();
			pendingScene = null;
			SceneName = null;
			QuitRequested = false;
			Input.EndFrame();
		}

		/// <summary>The live objects at the top of the scene, those kept across loads too.</summary>
		public static GameObject[] SceneObjects()
		{
			return objects.FindAll(go => !go.destroyed && go.transform.parent == null).ToArray();
		}

		#endregion

		#region Objects

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static void RequestScene(string name) { pendingScene = name; }

		internal static bool TryGetPrefab(string path, out Func<GameObject> build)
		{
			return prefabBuilders.TryGetValue(path, out build);
		}

		internal static Type ArtType(string path)
		{
			foreach (KeyValuePair<string, Type> art in artPrefixes)
				if (path.StartsWith(art.Key, StringComparison.Ordinal)) return art.Value;
			return null;
		}

		internal static void KeepOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go == null) return;
			while (go.transform.parent != null) go = go.transform.parent.gameObject;
			// For a child, its root is kept along with everything below that root, while the
			// engine's DontDestroyOnLoad only works on root objects and warns for any other.
			kept.Add(go);
		}

		internal static Component CreateComponent(GameObject go, Type type)
		{
			if (type == typeof(Transform)) return go.transform;
			Component c = (Component)Activator.CreateInstance(type, true);
			c.owner = go;
			go.components.Add(c);
			return c;
		}

		internal static void Awaken(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb.awoken || sceneBuildDepth > 0) return;
			mb.awoken = true;
			SendMessage(mb, "Awake");
			if (mb.enabledFlag && !mb.destroyed && mb.owner.activeInHierarchy) SendMessage(mb, "OnEnable");
		}

		static void AwakenTree(GameObject go)
		{
			if (!go.activeSelfFlag) return;
			foreach (Component c in go.components.ToArray()) Awaken(c);
			foreach (Transform child in go.transform) AwakenTree(child.gameObject);
		}

		internal static void ActiveChanged(GameObject go, bool active)
		{
			if (active)
			{
				if (sceneBuildDepth > 0) return;
				foreach (GameObject g in ActiveSubtree(go))
					foreach (Component c in g.components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb == null || mb.destroyed) continue;
						if (!mb.awoken) Awaken(mb);
						else if (mb.enabledFlag) SendMessage(mb, "OnEnable");
					}
			}
			else
			{
				foreach (GameObject g in ActiveSubtree(go))
					foreach (Component c in g.components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb == null || mb.destroyed || !mb.awoken) continue;
						if (mb.enabledFlag) SendMessage(mb, "OnDisable");
						StopCoroutines(mb);
					}
			}
		}

		// The object and those of its descendants whose own flag is set, below active ones only.
		static List<GameObject> ActiveSubtree(GameObject root)
		{
			var list = new List<GameObject>();
			var stack = new Stack<GameObject>();
			stack.Push(root);
			while (stack.Count > 0)
			{
				GameObject g = stack.Pop();
				list.Add(g);
				foreach (Transform child in g.transform)
					if (child.gameObject.activeSelfFlag) stack.Push(child.gameObject);
			}
			return list;
		}

		internal static void Destroy(Object obj, bool immediate)
		{
			if (obj == null) return;
			if (immediate) DestroyNow(obj);
			else if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
		}

		static void FlushDestroyed()
		{
			while (destroyQueue.Count > 0)
			{
				Object obj = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				DestroyNow(obj);
			}
		}

		static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform) DestroyNow(child.gameObject);
				bool wasActive = go.activeInHierarchy;
				foreach (Component c in go.components.ToArray()) EndComponent(c, wasActive);
				go.destroyed = true;
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				go.transform.parentTransform = null;
				objects.Remove(go);
				kept.Remove(go);
				return;
			}
			Component comp = obj as Component;
			if (comp != null)
			{
				if (comp is Transform) { DestroyNow(comp.gameObject); return; }
				EndComponent(comp, comp.owner.activeInHierarchy);
				comp.owner.components.Remove(comp);
				return;
			}
			obj.destroyed = true;
		}

		static void EndComponent(Component c, bool wasActive)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && mb.awoken && !mb.destroyed)
			{
				if (wasActive && mb.enabledFlag) SendMessage(mb, "OnDisable");
				SendMessage(mb, "OnDestroy");
				StopCoroutines(mb);
			}
			c.destroyed = true;
		}

		internal static Object Instantiate(Object original, Placement placement)
		{
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			// Only game objects and components can be cloned here, while the engine's Instantiate
			// also clones other objects, such as a material or a scriptable object.
			if (source == null) throw new ArgumentException("Only game objects and components can be instantiated here.");

			var map = new Dictionary<Object, Object>();
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject clone = CloneTree(source, null, map, pairs);
			clone.name = source.name + "(Clone)";
			if (placement != null)
			{
				clone.transform.localPositionValue = placement.position;
				clone.transform.localRotationValue = placement.rotation;
			}
			else
			{
				clone.transform.localPositionValue = source.transform.position;
				clone.transform.localRotationValue = source.transform.rotation;
			}
			foreach (KeyValuePair<Component, Component> pair in pairs) CopyFields(pair.Key, pair.Value, map);
			if (clone.activeSelfFlag) AwakenTree(clone);

			Object result;
			return map.TryGetValue(original, out result) ? result : clone;
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map,
			List<KeyValuePair<Component, Component>> pairs)
		{
			var go = new GameObject(source.name);
			go.tag = source.tag;
			go.activeSelfFlag = source.activeSelfFlag;
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.localPositionValue = source.transform.localPositionValue;
			go.transform.localRotationValue = source.transform.localRotationValue;
			go.transform.localScaleValue = source.transform.localScaleValue;
			if (parent != null)
			{
				go.transform.parentTransform = parent;
				parent.children.Add(go.transform);
			}
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component copy = CreateComponent(go, c.GetType());
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in source.transform) CloneTree(child.gameObject, go.transform, map, pairs);
			return go;
		}

		// Copies what the engine would serialize: public fields and [SerializeField] ones of the
		// scripts, every field of the engine's own components. References into the original
		// point into the clone.
		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			Behaviour behaviour = from as Behaviour;
			if (behaviour != null) ((Behaviour)to).enabledFlag = behaviour.enabledFlag;
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				bool engineType = t.Assembly == typeof(Engine).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!engineType && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
					object value;
					if (TryCopyValue(f.GetValue(from), f.FieldType, map, out value)) f.SetValue(to, value);
				}
			}
		}

		static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		static bool TryCopyValue(object value, Type type, Dictionary<Object, Object> map, out object result)
		{
			result = value;
			if (typeof(Delegate).IsAssignableFrom(type)) return false;
			if (value == null) return true;
			Object unityObject = value as Object;
			if (unityObject != null)
			{
				Object mapped;
				if (map.TryGetValue(unityObject, out mapped)) result = mapped;
				return true;
			}
			if (value is string || type.IsValueType || value.GetType().IsValueType) return true;
			Array array = value as Array;
			if (array != null)
			{
				Type elementType = type.GetElementType() ?? typeof(object);
				Array copy = Array.CreateInstance(elementType, array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					object element;
					if (!TryCopyValue(array.GetValue(i), elementType, map, out element)) return false;
					copy.SetValue(element, i);
				}
				result = copy;
				return true;
			}
			Type valueType = value.GetType();
			if (valueType.IsGenericType && valueType.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type elementType = valueType.GetGenericArguments()[0];
				IList copy = (IList)Activator.CreateInstance(valueType);
				foreach (object item in (IList)value)
				{
					object element;
					if (!TryCopyValue(item, elementType, map, out element)) return false;
					copy.Add(element);
				}
				result = copy;
				return true;
			}
			if (valueType.IsDefined(typeof(SerializableAttribute), false) && valueType.IsClass)
			{
				// The copy starts as a shallow clone, so private fields without [SerializeField]
				// keep the original's values, and the lists or arrays in non-public
				// [SerializeField] fields stay shared with the original; the engine instead builds
				// a fresh object, where the former hold their initial values and the latter are
				// copied.
				object copy = memberwiseClone.Invoke(value, null);
				foreach (FieldInfo f in valueType.GetFields(BindingFlags.Instance | BindingFlags.Public))
				{
					object element;
					if (!f.IsInitOnly && TryCopyValue(f.GetValue(value), f.FieldType, map, out element)) f.SetValue(copy, element);
				}
				result = copy;
				return true;
			}
			return false;
		}

		internal static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in objects)
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				Component c = go.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}

		internal static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// A tag that is not defined finds nothing here, while the engine throws for it.
			return objects.FindAll(go => !go.destroyed && go.activeInHierarchy && go.tag == tag).ToArray();
		}

		internal static IEnumerable<T> LiveComponents<T>() where T : Component
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
				{
					T t = c as T;
					Behaviour b = c as Behaviour;
					if (t != null && !c.destroyed && (b == null || b.enabledFlag)) yield return t;
				}
			}
		}

		static List<MonoBehaviour> LiveBehaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (MonoBehaviour mb in LiveComponents<MonoBehaviour>())
				if (mb.awoken) list.Add(mb);
			return list;
		}

		static bool IsLive(MonoBehaviour mb)
		{
			return !mb.destroyed && mb.enabledFlag && !mb.owner.destroyed && mb.owner.activeInHierarchy;
		}

		#endregion

		#region Messages and coroutines

		internal static void SendMessage(Component target, string message, params object[] args)
		{
			MethodInfo method = FindMessage(target.GetType(), message, args.Length);
			if (method == null) return;
			try
			{
				object result = method.Invoke(target, args);
				// A Start or other message written as a coroutine runs as one.
				IEnumerator routine = result as IEnumerator;
				// Any message that returns IEnumerator runs as a coroutine here, Update and
				// FixedUpdate included; the engine lets Start be a coroutine but logs an error for
				// an Update or FixedUpdate written as one.
				if (routine != null && target is MonoBehaviour) StartCoroutine((MonoBehaviour)target, routine);
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException ?? e);
			}
		}

		internal static MethodInfo FindMessage(Type type, string message, int argCount)
		{
			string key = type.FullName + ":" + message + ":" + argCount;
			MethodInfo method;
			if (messageCache.TryGetValue(key, out method)) return method;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == message && m.GetParameters().Length == argCount) { method = m; break; }
				if (method != null) break;
			}
			messageCache[key] = method;
			return method;
		}

		static void Report(Exception e)
		{
			Exceptions.Add(e);
			Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			var co = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in coroutines)
				if (co.owner == (object)owner) co.done = true;
			coroutines.RemoveAll(co => co.done);
		}

		static void Advance(Coroutine co)
		{
			co.resumeFrame = 0;
			co.resumeTime = 0;
			co.endOfFrame = false;
			co.until = null;
			try
			{
				if (!co.routine.MoveNext()) { co.done = true; return; }
			}
			catch (Exception e)
			{
				co.done = true;
				Report(e);
				return;
			}
			object current = co.routine.Current;
			WaitForSeconds seconds = current as WaitForSeconds;
			Coroutine other = current as Coroutine;
			IEnumerator nested = current as IEnumerator;
			WWW www = current as WWW;
			if (seconds != null)
			{
				co.resumeFrame = Frame + 1;
				co.resumeTime = Time.time + seconds.seconds;
			}
			else if (current is WaitForEndOfFrame) co.endOfFrame = true;
			else if (other != null) co.until = () => other.done;
			else if (nested != null)
			{
				Coroutine inner = StartCoroutine(co.owner, nested);
				co.until = () => inner.done;
			}
			else if (www != null) co.until = () => www.isDone;
			else co.resumeFrame = Frame + 1;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed || co.owner.owner.destroyed) { co.done = true; continue; }
				if (co.endOfFrame != endOfFrame) continue;
				if (!endOfFrame && (Frame < co.resumeFrame || Time.time < co.resumeTime)) continue;
				if (co.until != null && !co.until()) continue;
				Advance(co);
			}
			coroutines.RemoveAll(co => co.done);
		}

		#endregion
	}
}
