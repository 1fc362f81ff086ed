// Part of the engine stand-in (no Unity counterpart): Object.Instantiate's copy of a GameObject hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
	internal static class Cloner
	{
		const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Clone(Object original)
		{
			GameObject go = original as GameObject;
			if ((object)go != null)
			{
				return CloneHierarchy(go, null);
			}
			Component component = original as Component;
			if (component != null)
			{
				Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
				CloneHierarchy(component.m_GameObject, map);
				return map[component];
			}
			Object copy = original.ShallowClone();
			Dictionary<Object, Object> none = new Dictionary<Object, Object>(ReferenceComparer.Instance);
			for (Type type = original.GetType(); type != null && type != typeof(Object); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(FieldFlags))
				{
					if (!field.IsLiteral)
					{
						field.SetValue(copy, CopyValue(field.GetValue(original), none));
					}
				}
			}
			copy.name = original.name + "(Clone)";
			return copy;
		}

		// Copies the hierarchy at the root, with its world pose; fields referring inside it point into the copy.
		static GameObject CloneHierarchy(GameObject original, Dictionary<Object, Object> map)
		{
			if (map == null)
			{
				map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
			}
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CreateObjects(original, map, pairs);
			root.name = original.name + "(Clone)";
			root.m_Transform.m_LocalPosition = original.transform.position;
			root.m_Transform.m_LocalRotation = original.transform.rotation;
			root.m_Transform.m_LocalScale = original.transform.m_LocalScale;

			foreach (KeyValuePair<Component, Component> pair in pairs)
			{
				CopyFields(pair.Key, pair.Value, map);
			}
			foreach (KeyValuePair<Component, Component> pair in pairs)
			{
				MonoBehaviour behaviour = pair.Value as MonoBehaviour;
				if (behaviour != null)
				{
					Lifecycle.s_Behaviours.Add(behaviour);
				}
			}
			if (root.activeInHierarchy)
			{
				Lifecycle.ActivationChanged(root, true);
			}
			return root;
		}

		static GameObject CreateObjects(GameObject original, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject copy = new GameObject(original.name, false);
			copy.m_ActiveSelf = original.m_ActiveSelf;
			Lifecycle.Register(copy);
			map[original] = copy;
			map[original.m_Transform] = copy.m_Transform;
			copy.m_Transform.m_LocalPosition = original.m_Transform.m_LocalPosition;
			copy.m_Transform.m_LocalRotation = original.m_Transform.m_LocalRotation;
			copy.m_Transform.m_LocalScale = original.m_Transform.m_LocalScale;
			foreach (Component component in original.m_Components)
			{
				if (component is Transform || component.m_Destroyed)
				{
					continue;
				}
				Component clone = (Component)Activator.CreateInstance(component.GetType(), true);
				clone.m_GameObject = copy;
				copy.m_Components.Add(clone);
				Behaviour behaviour = clone as Behaviour;
				if (behaviour != null)
				{
					behaviour.m_Enabled = ((Behaviour)component).m_Enabled;
				}
				map[component] = clone;
				pairs.Add(new KeyValuePair<Component, Component>(component, clone));
			}
			foreach (Transform child in original.m_Transform.m_Children)
			{
				if (child.m_GameObject.m_Destroyed)
				{
					continue;
				}
				GameObject childCopy = CreateObjects(child.m_GameObject, map, pairs);
				childCopy.m_Transform.m_Parent = copy.m_Transform;
				copy.m_Transform.m_Children.Add(childCopy.m_Transform);
			}
			return copy;
		}

		// Copies the fields a component type declares (the engine's own base bookkeeping excluded).
		static void CopyFields(Component source, Component target, Dictionary<Object, Object> map)
		{
			// Every instance field a component type declares is copied, private ones without
			// SerializeField included, and List and Dictionary contents are carried over too.
			// Unity's Instantiate copies only serialized fields, so other fields on a Unity copy
			// keep their constructor or initializer values.
			for (Type type = source.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component) && type != typeof(Object); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(FieldFlags))
				{
					if (field.IsLiteral || typeof(Delegate).IsAssignableFrom(field.FieldType))
					{
						continue;
					}
					field.SetValue(target, CopyValue(field.GetValue(source), map));
				}
			}
		}

		static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			if (value == null)
			{
				return null;
			}
			Object engineObject = value as Object;
			if ((object)engineObject != null)
			{
				Object mapped;
				return map.TryGetValue(engineObject, out mapped) ? mapped : engineObject;
			}
			Array array = value as Array;
			if (array != null)
			{
				Array copy = (Array)array.Clone();
				if (array.Rank == 1 && !array.GetType().GetElementType().IsValueType)
				{
					for (int i = 0; i < copy.Length; i++)
					{
						copy.SetValue(Remap(copy.GetValue(i), map), i);
					}
				}
				return copy;
			}
			Type type = value.GetType();
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
			{
				return Activator.CreateInstance(type, value, type.GetProperty("Comparer").GetValue(value, null));
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
				{
					list.Add(Remap(item, map));
				}
				return list;
			}
			return value;
		}

		static object Remap(object item, Dictionary<Object, Object> map)
		{
			Object engineObject = item as Object;
			Object mapped;
			if ((object)engineObject != null && map.TryGetValue(engineObject, out mapped))
			{
				return mapped;
			}
			return item;
		}

		sealed class ReferenceComparer : IEqualityComparer<Object>
		{
			internal static readonly ReferenceComparer Instance = new ReferenceComparer();

			public bool Equals(Object x, Object y)
			{
				return ReferenceEquals(x, y);
			}

			public int GetHashCode(Object obj)
			{
				return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
			}
		}
	}
}
