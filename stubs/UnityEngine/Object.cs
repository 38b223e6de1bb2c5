// Part of the stand-in for the Unity engine: Object (identity, destroyed-is-null, Instantiate/Destroy/Find) and GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Object
	{
		static int s_nextId;
		[NonSerialized] internal int m_id = NextId();
		[NonSerialized] internal bool m_destroyed;
		[NonSerialized] internal string m_name = "";

		public string name
		{
			get { Component c = this as Component; return c != null && (object)c.m_gameObject != null ? c.m_gameObject.m_name : m_name; }
			set { Component c = this as Component; if (c != null && (object)c.m_gameObject != null) c.m_gameObject.m_name = value; else m_name = value; }
		}

		public int GetInstanceID() { return m_id; }
		internal static int NextId() { return ++s_nextId; }

		public override string ToString() { return m_destroyed ? "null" : name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object other) { return (other == null || other is Object) && this == (other as Object); }
		public override int GetHashCode() { return m_id; }

		// A destroyed object compares equal to null, as in Unity.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.m_destroyed;
			bool bNull = (object)b == null || b.m_destroyed;
			if (aNull || bNull) return aNull && bNull;
			return (object)a == (object)b;
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return (object)o != null && !o.m_destroyed; }

		public static Object Instantiate(Object original) { return Cloner.Instantiate(original, false, Vector3.zero, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Instantiate(original, true, position, rotation); }

		// Takes effect at the end of the frame.
		public static void Destroy(Object obj) { Engine.QueueDestroy(obj); }
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target is Component ? ((Component)target).m_gameObject : null);
			if (go != null) go.m_keep = true;
		}

		// Active scene objects only (no assets, no inactive objects); the array has the asked element type.
		public static Object[] FindObjectsOfType(Type type) { return Engine.FindObjects(type, false); }
		public static Object FindObjectOfType(Type type) { Object[] all = FindObjectsOfType(type); return all.Length > 0 ? all[0] : null; }
	}

	public partial class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> m_components = new List<Component>();
		[NonSerialized] internal bool m_active = true;
		[NonSerialized] internal bool m_asset;		// a prefab: no messages, not found, survives loads
		[NonSerialized] internal bool m_keep;		// DontDestroyOnLoad
		[NonSerialized] readonly Transform m_transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			m_name = name;
			Engine.s_objects.Add(this);
			m_transform = (Transform)Engine.CreateComponent(typeof(Transform), this);
		}
		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		// Every GameObject can show a Renderer: one is added on first use.
		public Renderer renderer { get { Renderer r = GetComponent<Renderer>(); return r != null ? r : AddComponent<Renderer>(); } }
		public NetworkView networkView { get { return GetComponent<NetworkView>(); } }

		// Unity 3: the object's own flag. Turning it on wakes its components; turning it off stops their coroutines.
		public bool active
		{
			get { return m_active; }
			set
			{
				if (m_active == value) return;
				m_active = value;
				if (value) { foreach (Component c in m_components.ToArray()) Engine.Awaken(c); }
				else Engine.StopCoroutines(this);
			}
		}

		public void SetActiveRecursively(bool state)
		{
			active = state;
			foreach (Transform child in m_transform.m_children.ToArray()) child.gameObject.SetActiveRecursively(state);
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
			{
				Debug.LogError("AddComponent: '" + componentType + "' is not a component type that can be added");
				return null;
			}
			if (componentType == typeof(Transform)) return m_transform;
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new Type[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && GetComponent(req) == null) AddComponent(req);
			Component c = Engine.CreateComponent(componentType, this);
			Engine.Awaken(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public Component[] GetComponents(Type type) { return Collect<Component>(type, false, false); }
		public T[] GetComponents<T>() where T : Component { return Collect<T>(typeof(T), false, false); }

		// Depth first, self included, active objects only.
		public Component GetComponentInChildren(Type type)
		{
			if (m_active) { Component c = GetComponent(type); if (c != null) return c; }
			foreach (Transform child in m_transform.m_children)
			{
				Component c = child.gameObject.GetComponentInChildren(type);
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }

		public Component[] GetComponentsInChildren(Type type) { return Collect<Component>(type, true, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return Collect<Component>(type, true, includeInactive); }
		public T[] GetComponentsInChildren<T>() where T : Component { return Collect<T>(typeof(T), true, false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return Collect<T>(typeof(T), true, includeInactive); }

		T[] Collect<T>(Type type, bool children, bool includeInactive)
		{
			List<T> list = new List<T>();
			CollectInto(list, type, children, includeInactive);
			return list.ToArray();
		}
		void CollectInto<T>(List<T> list, Type type, bool children, bool includeInactive)
		{
			if (!children || includeInactive || m_active)
				foreach (Component c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) list.Add((T)(object)c);
			if (children) foreach (Transform child in m_transform.m_children) child.gameObject.CollectInto(list, type, true, includeInactive);
		}

		public void SendMessage(string methodName) { Engine.SendMessage(this, methodName, false, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { Engine.SendMessage(this, methodName, true, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Engine.SendMessage(this, methodName, true, value, options); }
		public void SendMessage(string methodName, SendMessageOptions options) { Engine.SendMessage(this, methodName, false, null, options); }

		// Among active scene objects.
		public static GameObject Find(string name)
		{
			// Unity's GameObject.Find also takes a '/' path through the hierarchy. This stub only
			// compares each object's whole name, so a path finds nothing unless an object bears
			// that exact name.
			foreach (GameObject go in Engine.s_objects) if (!go.m_asset && go.m_active && !go.m_destroyed && go.m_name == name) return go;
			return null;
		}
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
