// Stand-in for the engine's Instantiate: clones a hierarchy the way the engine's serialization does —
// a new component of each type, then every serialized field copied, references inside the clone
// pointing at their clones, persistent event listeners rebound; Awake runs after everything is copied.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly object Skip = new object();

		internal static Object Clone(Object original)
		{
			GameObject source = original is Component c ? c.gameObject : original as GameObject;
			// Any other Object, such as a Material, comes back as the same instance here, while
			// Unity's Instantiate makes a copy of it.
			if (source == null)
			{
				return original;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = CreateTree(source, null, map);
			foreach (var pair in map.ToList())
			{
				if (pair.Key is Component from)
				{
					CopyFields(from, pair.Value, map);
				}
			}
			foreach (var pair in map)
			{
				if (pair.Key is GameObject from && from != source)
				{
					((GameObject)pair.Value).SetActiveSilently(from.activeSelf);
				}
			}
			root.name = source.name + "(Clone)";
			// A clone of a registered prefab is always active here, even when the prefab's root is
			// inactive; Unity gives the instance the root's own active state.
			root.SetActive(source._isAsset || source.activeSelf);
			return (Object)map[original];
		}

		static GameObject CreateTree(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			var clone = source.transform is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
			clone.SetActiveSilently(false);
			map[source] = clone;
			map[source.transform] = clone.transform;
			if (parent != null)
			{
				clone.transform.SetParent(parent);
			}
			foreach (Component component in source._components.ToArray())
			{
				if (!(component is Transform))
				{
					map[component] = clone.AddComponent(component.GetType());
				}
			}
			foreach (Transform child in source.transform._children.ToArray())
			{
				CreateTree(child.gameObject, clone.transform, map);
			}
			return clone;
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			for (Type type = from.GetType(); type != null && type != typeof(Object) && type != typeof(object); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
				{
					if (field.IsNotSerialized || field.IsInitOnly || !(field.IsPublic || field.IsDefined(typeof(SerializeField))))
					{
						continue;
					}
					object value = CopyValue(field.GetValue(from), map);
					if (value != Skip)
					{
						field.SetValue(to, value);
					}
				}
			}
		}

		static object CopyValue(object value, Dictionary<object, object> map)
		{
			if (value == null)
			{
				return null;
			}
			if (value is Object obj)
			{
				return map.TryGetValue(obj, out object mapped) ? mapped : obj;
			}
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || type.IsValueType || value is string)
			{
				return value;
			}
			if (value is Delegate)
			{
				return Skip;
			}
			if (value is Array array)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					object item = CopyValue(array.GetValue(i), map);
					copy.SetValue(item == Skip ? null : item, i);
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
				{
					object copied = CopyValue(item, map);
					list.Add(copied == Skip ? null : copied);
				}
				return list;
			}
			if (!type.IsGenericType && (type.Namespace == null || !type.Namespace.StartsWith("System")) && type.IsDefined(typeof(SerializableAttribute), false)
				|| value is UnityEventBase)
			{
				object copy = Activator.CreateInstance(type, true);
				CopyFields(value, copy, map);
				return copy;
			}
			return Skip;
		}
	}
}
