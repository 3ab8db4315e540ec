// Part of the engine stand-in (no Unity type): Instantiate's deep copy of a GameObject tree, references inside the tree pointed at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// Builds Instantiate's copy in two passes. The first copies the whole GameObject tree,
	/// including the tree of a component's object, and maps each original object, Transform and
	/// component to its copy. The second copies each component's fields of saved types through that
	/// map, so references inside the tree point at the copies. The copy is then placed and, if
	/// active, gets Awake and OnEnable. Unlike Unity, private fields are copied even without
	/// SerializeField.
	/// </summary>
	static class Cloner
	{
		internal static Object Clone(Object original, bool placed, Vector3 position, Quaternion rotation)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original is Component ? ((Component)original).gameObject : original as GameObject;
			if (source == null) {
				Object copy = original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<Component> components = new List<Component>();
			GameObject root = CopyTree(source, null, map, components);
			foreach (Component c in components)
				CopyFields(c, (Component)map[c], map);
			root.name = source.name + "(Clone)";
			root.transform.position = placed ? position : source.transform.position;
			root.transform.rotation = placed ? rotation : source.transform.rotation;
			if (root.activeInHierarchy)
				root.Activate();
			return original is Component ? (Object)map[original] : root;
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map, List<Component> components)
		{
			GameObject go = new GameObject(source.name);
			go.tag = source.tag;
			go.layer = source.layer;
			go.isActive = source.isActive;
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			if (parent != null)
				parent.Adopt(go.transform);
			foreach (Component c in source.components) {
				if (c is Transform)
					continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(copy);
				map[c] = copy;
				components.Add(c);
			}
			foreach (Transform child in source.transform.children)
				CopyTree(child.gameObject, go.transform, map, components);
			return go;
		}

		static void CopyFields(Component source, Component copy, Dictionary<object, object> map)
		{
			if (source is Behaviour)
				((Behaviour)copy).isEnabled = ((Behaviour)source).isEnabled;
			for (Type t = source.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				CopyDeclaredFields(t, source, copy, map);
		}

		static void CopyDeclaredFields(Type t, object source, object copy, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (Saved(f.FieldType))
					f.SetValue(copy, CopyValue(f.GetValue(source), map));
		}

		// The field types Unity saves with an object; a field of another type (a dictionary, a set, a delegate) keeps the copy's own initial value.
		static bool Saved(Type t)
		{
			if (t.IsArray)
				return t.GetArrayRank() == 1 && Saved(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return Saved(t.GetGenericArguments()[0]);
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || (t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System")));
		}

		// Engine objects outside the tree stay shared; arrays, lists and the game's [Serializable] classes are copied.
		static object CopyValue(object value, Dictionary<object, object> map)
		{
			if (value == null)
				return null;
			object mapped;
			if (map.TryGetValue(value, out mapped))
				return mapped;
			Type t = value.GetType();
			if (value is Object || t.IsValueType || value is string)
				return value;
			if (t.IsArray && t.GetArrayRank() == 1) {
				Array source = (Array)value;
				Array copy = Array.CreateInstance(t.GetElementType(), source.Length);
				map[value] = copy;
				for (int i = 0; i < source.Length; i++)
					copy.SetValue(CopyValue(source.GetValue(i), map), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				IList copy = (IList)Activator.CreateInstance(t);
				map[value] = copy;
				foreach (object item in (IList)value)
					copy.Add(CopyValue(item, map));
				return copy;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System"))) {
				object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
				map[value] = copy;
				for (Type b = t; b != typeof(object); b = b.BaseType)
					CopyDeclaredFields(b, value, copy, map);
				return copy;
			}
			return value;
		}
	}
}
