// Stand-in for Unity's engine API: what Object.Instantiate does, cloning a hierarchy and its components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// Clones a GameObject hierarchy: each component is a new object of the same type with every instance field
	/// copied but [NonSerialized] ones (those keep what the constructor gave); references to objects and components inside the original hierarchy point at their clones. Arrays,
	/// lists and [Serializable] plain classes are copied (with the same remapping); other references are shared.
	/// </summary>
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly HashSet<Type> engineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform), typeof(ScriptableObject) };

		internal static Object Clone(Object original, Vector3? position)
		{
			if (Object.IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is ScriptableObject so)
			{
				ScriptableObject copy = ScriptableObject.Create(so.GetType());
				CopyFields(so, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
				copy.name = so.name + "(Clone)";
				ScriptableObject.Enabled(copy);
				return copy;
			}
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
				throw new ArgumentException("Cannot instantiate " + original.GetType().Name);

			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<(Component from, Component to)> pairs = new List<(Component, Component)>();
			GameObject root = CloneTree(source.transform, map, pairs);
			root.name = source.name + "(Clone)";
			foreach (var (from, to) in pairs)
			{
				if (from is Transform t)
					((Transform)to).CopyFrom(t);
				else
					CopyFields(from, to, map);
			}
			if (position.HasValue)
				root.transform.position = position.Value;
			if (source.activeSelfFlag)
				root.SetActive(true);
			return (Object)map[original];
		}

		/// <summary>The clone's objects (the root inactive, so no messages yet); components created but not filled yet.</summary>
		static GameObject CloneTree(Transform source, Dictionary<object, object> map, List<(Component, Component)> pairs)
		{
			GameObject from = source.gameObject;
			GameObject go = new GameObject(from.name, source is RectTransform) { tag = from.tag };
			map[from] = go;
			foreach (Component c in from.components)
			{
				if (c.destroyed)
					continue;
				Component copy;
				if (c is Transform)
				{
					copy = go.transform;
				}
				else
				{
					copy = (Component)New(c.GetType());
					copy.gameObject = go;
					if (c is Behaviour b)
						((Behaviour)copy).enabledFlag = b.enabledFlag;
					go.components.Add(copy);
					if (copy is MonoBehaviour mb)
						Engine.behaviours.Add(mb);
				}
				map[c] = copy;
				pairs.Add((c, copy));
			}
			foreach (Transform child in source.children)
			{
				GameObject childCopy = CloneTree(child, map, pairs);
				childCopy.activeSelfFlag = child.gameObject.activeSelfFlag;
				childCopy.transform.parentTransform = go.transform;
				go.transform.children.Add(childCopy.transform);
			}
			return go;
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				if (engineBases.Contains(t))
					continue;
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (!f.IsDefined(typeof(NonSerializedAttribute), false))
						f.SetValue(to, CloneValue(f.GetValue(from), map));
				}
			}
		}

		/// <summary>A new object through its parameterless constructor (field initializers run), else a blank one.</summary>
		static object New(Type type)
		{
			return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
				? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
		}

		static object CloneValue(object value, Dictionary<object, object> map)
		{
			if (value == null || value is string || value.GetType().IsValueType || value is Delegate || value is Type)
				return value;
			if (map.TryGetValue(value, out object mapped))
				return mapped;
			if (value is Object)
				return value;
			Type type = value.GetType();
			if (value is Array array)
			{
				Array copy = (Array)array.Clone();
				map[value] = copy;
				if (!type.GetElementType().IsValueType)
				{
					for (int i = 0; i < copy.Length; i++)
						copy.SetValue(CloneValue(array.GetValue(i), map), i);
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				map[value] = copy;
				foreach (object item in (IList)value)
					copy.Add(CloneValue(item, map));
				return copy;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false) && !typeof(IEnumerable).IsAssignableFrom(type))
			{
				object copy = New(type);
				map[value] = copy;
				CopyFields(value, copy, map);
				return copy;
			}
			return value;
		}
	}
}
