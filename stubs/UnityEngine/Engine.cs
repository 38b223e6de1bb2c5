// Part of the stand-in for the Unity engine: the runtime (object registry, messages by name, coroutines, frames, destroys, level loads).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		/// <summary>
		/// Every frame advances game time by exactly this step, multiplied by timeScale, and real
		/// time by the plain step. Unity instead measures deltaTime from the clock on each frame.
		/// </summary>
		internal const double DeltaTime = 1.0 / 30.0;

		internal static readonly List<GameObject> s_objects = new List<GameObject>();		// live GameObjects (scene and assets), creation order
		internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();	// live behaviours, AddComponent order
		internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		internal static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
		internal static readonly Dictionary<string, Object> s_resources = new Dictionary<string, Object>();
		static readonly List<Object> s_destroyQueue = new List<Object>();
		static readonly List<KeyValuePair<string, bool>> s_loadQueue = new List<KeyValuePair<string, bool>>();
		static readonly List<Component> s_deferredAwake = new List<Component>();
		internal static int s_building;		// > 0 while a scene builder runs: Awake waits until the whole scene is built

		internal static double s_time, s_realtime;
		internal static float s_timeScale = 1f;
		internal static int s_frame;
		internal static string s_loadedLevel = "";
		internal static bool s_quit;

		// ---- objects and components

		internal static Component CreateComponent(Type type, GameObject go)
		{
			Component c;
			try { c = (Component)Activator.CreateInstance(type, true); }
			catch (MissingMethodException) { c = (Component)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type); }
			c.m_gameObject = go;
			go.m_components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) s_behaviours.Add(mb);
			c.OnCreated();
			return c;
		}

		internal static bool InScene(GameObject go) { return (object)go != null && !go.m_destroyed && !go.m_asset; }

		// Awake once, when the component is on an active scene object (deferred while a scene is being built).
		internal static void Awaken(Component c)
		{
			if (s_building > 0) { s_deferredAwake.Add(c); return; }
			if (c.m_awoken || c.m_destroyed || !InScene(c.m_gameObject) || !c.m_gameObject.m_active) return;
			c.m_awoken = true;
			c.OnAwake();
			// Awaken calls Awake but not OnEnable, while Unity calls OnEnable right after Awake on
			// an enabled behaviour.
			if (c is MonoBehaviour) Call(c, "Awake", false, null);
		}

		internal static Object[] FindObjects(Type type, bool includeAll)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in s_objects)
			{
				if (go.m_destroyed || (!includeAll && (go.m_asset || !go.m_active))) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) found.Add(c);
			}
			if (includeAll)
				foreach (Object o in s_resources.Values)
					if (o != null && !(o is GameObject) && !(o is Component) && type.IsInstanceOfType(o) && !found.Contains(o)) found.Add(o);
			Type element = typeof(Object).IsAssignableFrom(type) ? type : typeof(Object);
			Array result = Array.CreateInstance(element, found.Count);
			for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
			return (Object[])result;
		}

		// ---- messages by name (public or private, found on the class and its bases)

		static readonly Dictionary<(Type, string, bool), MethodInfo> s_methods = new Dictionary<(Type, string, bool), MethodInfo>();

		internal static MethodInfo FindMethod(Type type, string name, bool hasArg)
		{
			(Type, string, bool) key = (type, name, hasArg);
			MethodInfo found;
			if (s_methods.TryGetValue(key, out found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				MethodInfo none = null, one = null;
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (n == 0 && none == null) none = m;
					if (n == 1 && one == null) one = m;
				}
				found = hasArg ? (one ?? none) : (none ?? one);
			}
			s_methods[key] = found;
			return found;
		}

		// Calls a message if the component has it; an exception is logged and the frame goes on. An IEnumerator result runs as a coroutine.
		internal static bool Call(Component target, string name, bool hasArg, object arg)
		{
			MethodInfo m = FindMethod(target.GetType(), name, hasArg);
			if (m == null) return false;
			try
			{
				object result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new object[] { arg });
				IEnumerator routine = result as IEnumerator;
				if (routine != null && target is MonoBehaviour) StartCoroutine((MonoBehaviour)target, routine, name);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
			return true;
		}

		internal static void SendMessage(GameObject go, string name, bool hasArg, object arg, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in go.m_components.ToArray())
				if (c is MonoBehaviour && !c.m_destroyed && Call(c, name, hasArg, arg)) received = true;
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		// To every MonoBehaviour on an active scene object, in AddComponent order (the network callbacks).
		internal static void Broadcast(string name, bool hasArg, object arg)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (!mb.m_destroyed && InScene(mb.m_gameObject) && mb.m_gameObject.m_active) Call(mb, name, hasArg, arg);
		}

		// ---- coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!InScene(owner.m_gameObject) || !owner.m_gameObject.m_active)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.m_owner = owner;
			co.m_methodName = methodName;
			co.m_stack.Push(routine);
			s_coroutines.Add(co);
			Step(co);
			return co;
		}

		// Runs the coroutine up to its next yield and records what it waits for.
		static void Step(Coroutine co)
		{
			while (!co.m_done)
			{
				if (co.m_stack.Count == 0) { co.m_done = true; return; }
				IEnumerator top = co.m_stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); co.m_done = true; return; }
				if (!moved) { co.m_stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator) { co.m_stack.Push((IEnumerator)y); continue; }
				co.m_resumeFrame = s_frame + 1;
				co.m_resumeTime = y is WaitForSeconds ? s_time + ((WaitForSeconds)y).m_seconds : 0.0;
				co.m_waitWww = y as WWW;
				co.m_waitCoroutine = y as Coroutine;
				return;
			}
		}

		static void RunCoroutines()
		{
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (co.m_done) continue;
				GameObject go = co.m_owner.m_gameObject;
				if (co.m_owner.m_destroyed || !InScene(go) || !go.m_active) { co.m_done = true; continue; }
				if (s_frame >= co.m_resumeFrame && s_time + 1e-9 >= co.m_resumeTime
					&& (co.m_waitWww == null || co.m_waitWww.isDone)
					&& (co.m_waitCoroutine == null || co.m_waitCoroutine.m_done))
					Step(co);
			}
			s_coroutines.RemoveAll(c => c.m_done);
		}

		internal static void StopCoroutines(GameObject go)
		{
			foreach (Coroutine co in s_coroutines) if (co.m_owner.m_gameObject == (object)go) co.m_done = true;
		}

		// ---- destroy

		internal static void QueueDestroy(Object obj)
		{
			if (obj == null) return;
			GameObject go = obj as GameObject ?? (obj is Component ? ((Component)obj).m_gameObject : null);
			if ((object)go != null && go.m_asset)
			{
				Debug.LogError("Destroying assets is not permitted to avoid data loss (" + obj.name + ")");
				return;
			}
			if (!s_destroyQueue.Contains(obj)) s_destroyQueue.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			if (obj is GameObject) { DestroyTrees(new List<GameObject> { (GameObject)obj }); return; }
			Component c = obj as Component;
			if (c == null) { obj.m_destroyed = true; return; }
			if (c is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + c.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
				return;
			}
			// Only OnDestroy runs before the component is removed, while Unity first calls
			// OnDisable on a behaviour that is enabled on an active object.
			if (c is MonoBehaviour && c.m_awoken) Call(c, "OnDestroy", false, null);
			c.m_gameObject.m_components.Remove(c);
			MarkDestroyed(c);
		}

		// OnDestroy on the whole trees first (everything still alive), then they are gone.
		static void DestroyTrees(List<GameObject> roots)
		{
			List<GameObject> all = new List<GameObject>();
			foreach (GameObject root in roots) if (!root.m_destroyed) CollectTree(root, all);
			foreach (GameObject go in all)
				foreach (Component c in go.m_components.ToArray())
					if (c is MonoBehaviour && c.m_awoken && !c.m_destroyed) Call(c, "OnDestroy", false, null);
			foreach (GameObject go in all) MarkDestroyed(go);
			foreach (GameObject root in roots)
			{
				Transform p = root.transform.m_parent;
				if ((object)p != null) p.m_children.Remove(root.transform);
			}
		}

		static void CollectTree(GameObject go, List<GameObject> all)
		{
			if (all.Contains(go)) return;
			all.Add(go);
			foreach (Transform child in go.transform.m_children) CollectTree(child.gameObject, all);
		}

		static void MarkDestroyed(GameObject go)
		{
			if (go.m_destroyed) return;
			foreach (Component c in go.m_components) MarkDestroyed(c);
			go.m_destroyed = true;
			s_objects.Remove(go);
		}

		static void MarkDestroyed(Component c)
		{
			c.m_destroyed = true;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				s_behaviours.Remove(mb);
				foreach (Coroutine co in s_coroutines) if (co.m_owner == (object)mb) co.m_done = true;
			}
		}

		// ---- level loads

		internal static void QueueLoad(string name, bool additive) { s_loadQueue.Add(new KeyValuePair<string, bool>(name, additive)); }

		static void RunLoad(string name, bool additive)
		{
			if (!additive)
			{
				List<GameObject> roots = new List<GameObject>();
				foreach (GameObject go in s_objects)
					if (!go.m_asset && !go.m_destroyed && go.transform.m_parent == null && !go.m_keep) roots.Add(go);
				DestroyTrees(roots);
				s_loadedLevel = name;
			}
			Action build;
			if (!s_scenes.TryGetValue(name, out build))
			{
				// A level name with no builder has already unloaded the current scene and set
				// loadedLevel before this message. Unity logs an error for an unknown level and
				// keeps the current level loaded.
				Console.WriteLine("StandIn: scene '" + name + "' has no builder, loaded empty");
				return;
			}
			s_building++;
			Network.s_sceneViewID = 0;
			try { build(); }
			catch (Exception e) { Debug.LogException(e); }
			finally { s_building--; }
			if (s_building == 0)
				while (s_deferredAwake.Count > 0)
				{
					Component[] pending = s_deferredAwake.ToArray();
					s_deferredAwake.Clear();
					foreach (Component c in pending) Awaken(c);
				}
		}

		// ---- the frame

		static bool Runs(MonoBehaviour mb)
		{
			return !mb.m_destroyed && mb.enabled && mb.m_awoken && InScene(mb.m_gameObject) && mb.m_gameObject.m_active;
		}

		// Start of every object that runs and has not started yet.
		internal static void StartPending()
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (!mb.m_started && Runs(mb)) { mb.m_started = true; Call(mb, "Start", false, null); }
		}

		internal static void Frame()
		{
			s_frame++;
			s_time += DeltaTime * s_timeScale;
			s_realtime += DeltaTime;
			Network.RunPendingEvents();
			MonoBehaviour[] all = s_behaviours.ToArray();
			StartPending();
			foreach (MonoBehaviour mb in all)
				if (mb.m_started && Runs(mb)) Call(mb, "Update", false, null);
			RunCoroutines();
			Network.SendStates();
			EndOfFrame();
			Input.EndFrame();
		}

		// Pending destroys, then a pending level load (whose builder may ask for more).
		internal static void EndOfFrame()
		{
			for (int guard = 0; guard < 100 && (s_destroyQueue.Count > 0 || s_loadQueue.Count > 0); guard++)
			{
				while (s_destroyQueue.Count > 0)
				{
					Object[] queued = s_destroyQueue.ToArray();
					s_destroyQueue.Clear();
					foreach (Object o in queued) DestroyNow(o);
				}
				if (s_loadQueue.Count > 0)
				{
					KeyValuePair<string, bool> load = s_loadQueue[0];
					s_loadQueue.RemoveAt(0);
					RunLoad(load.Key, load.Value);
				}
			}
		}

		// Everything goes (kept objects and prefabs too); OnDestroy runs while all objects are still alive.
		internal static void Reset()
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (mb.m_awoken && !mb.m_destroyed && InScene(mb.m_gameObject)) Call(mb, "OnDestroy", false, null);
			foreach (GameObject go in s_objects.ToArray()) MarkDestroyed(go);
			foreach (Object o in s_resources.Values) if ((object)o != null) o.m_destroyed = true;
			s_objects.Clear();
			s_behaviours.Clear();
			s_coroutines.Clear();
			s_destroyQueue.Clear();
			s_loadQueue.Clear();
			s_deferredAwake.Clear();
			s_scenes.Clear();
			s_resources.Clear();
			s_building = 0;
			s_time = s_realtime = 0.0;
			s_timeScale = 1f;
			s_frame = 0;
			s_loadedLevel = "";
			s_quit = false;
			Resources.ResetState();
			Input.ResetState();
			Network.ResetState();
			Screen.ResetState();
			Random.ResetState();
			PlayerPrefs.ResetState();
		}
	}
}
