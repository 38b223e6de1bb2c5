// Part of the stand-in for the Unity engine: Instantiate (clones a GameObject tree with its components' fields).
#pragma warning disable SYSLIB0050 // the Serializable/NonSerialized flags are what Unity reads too
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	// Every instance field is copied, except [NonSerialized] ones. Arrays and List<T> are copied, [Serializable] plain
	// classes are deep-copied, references to objects of the cloned tree point to their clones. As in Unity, what Unity
	// cannot serialize (delegates, dictionaries, other plain classes) keeps the value the clone's constructor gave it.
	internal static class Cloner
	{
		static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
		static readonly MethodInfo s_memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		internal static Object Instantiate(Object original, bool placed, Vector3 position, Quaternion rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject top = original as GameObject ?? (original is Component ? ((Component)original).m_gameObject : null);
			if ((object)top == null)
			{
				// A plain asset (material, texture...): a shallow copy.
				Object copy = (Object)s_memberwiseClone.Invoke(original, null);
				copy.m_id = Object.NextId();
				copy.m_name = original.m_name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<GameObject> sources = new List<GameObject>();
			GameObject clone = CreateTree(top, null, map, sources);
			foreach (GameObject src in sources)
				foreach (Component c in src.m_components)
					if (map.ContainsKey(c)) CopyFields(c, map[c], map);
			clone.m_name = top.m_name + "(Clone)";
			Transform t = clone.transform;
			t.localPosition = placed ? position : top.transform.position;
			t.localRotation = placed ? rotation : top.transform.rotation;
			foreach (GameObject src in sources)
				foreach (Component c in ((GameObject)map[src]).m_components.ToArray()) Engine.Awaken(c);
			return (Object)map[original];
		}

		static GameObject CreateTree(GameObject src, Transform parent, Dictionary<object, object> map, List<GameObject> sources)
		{
			GameObject dst = new GameObject(src.m_name);
			dst.m_active = src.m_active;
			map[src] = dst;
			map[src.transform] = dst.transform;
			foreach (Component c in src.m_components)
				if (!(c is Transform) && !c.m_destroyed) map[c] = Engine.CreateComponent(c.GetType(), dst);
			if (parent != null)
			{
				dst.transform.m_parent = parent;
				parent.m_children.Add(dst.transform);
			}
			sources.Add(src);
			foreach (Transform child in src.transform.m_children.ToArray()) CreateTree(child.gameObject, dst.transform, map, sources);
			return dst;
		}

		static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] fields;
			if (s_fields.TryGetValue(type, out fields)) return fields;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType) && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsNotSerialized) list.Add(f);
			fields = list.ToArray();
			s_fields[type] = fields;
			return fields;
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in Fields(src.GetType()))
			{
				object value;
				if (TryCopy(f.GetValue(src), map, out value)) f.SetValue(dst, value);
			}
		}

		// False: the value is not copied (the clone keeps its own).
		static bool TryCopy(object v, Dictionary<object, object> map, out object result)
		{
			result = v;
			if (v == null) return true;
			object done;
			if (v is Object) { if (map.TryGetValue(v, out done)) result = done; return true; }
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return true;
			if (v is Delegate) return false;
			// An object met again maps to the same copy, so sharing and cycles are kept, whereas
			// Unity's serializer copies each plain-class reference separately.
			if (map.TryGetValue(v, out done)) { result = done; return true; }
			if (t.IsArray)
			{
				Array a = (Array)v;
				// A multidimensional array is shared with the clone, whereas Unity, which does not
				// serialize such arrays, leaves the clone's own value.
				if (a.Rank != 1) return true;
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = n;
				for (int i = 0; i < a.Length; i++) { object e; TryCopy(a.GetValue(i), map, out e); n.SetValue(e, i); }
				result = n;
				return true;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList n = (IList)Activator.CreateInstance(t);
				map[v] = n;
				foreach (object item in (IList)v) { object e; TryCopy(item, map, out e); n.Add(e); }
				result = n;
				return true;
			}
			bool own = !(t.Namespace ?? "").StartsWith("System") && t.Assembly != typeof(Engine).Assembly;
			// Every struct is copied here, even one Unity does not serialize (no [Serializable],
			// or a System type), where Unity leaves the clone's own value.
			if (t.IsValueType)
			{
				if (own) CopyFields(v, v, map);	// v is a fresh box: its reference fields are re-pointed in place
				return true;
			}
			if (own && (t.Attributes & TypeAttributes.Serializable) != 0)
			{
				object n;
				try { n = Activator.CreateInstance(t, true); }
				catch (MissingMethodException) { n = RuntimeHelpers.GetUninitializedObject(t); }
				map[v] = n;
				CopyFields(v, n, map);
				result = n;
				return true;
			}
			return false;
		}
	}
}
