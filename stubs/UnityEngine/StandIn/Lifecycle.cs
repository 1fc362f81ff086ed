// Part of the engine stand-in (no Unity counterpart): live objects, AddComponent, activation and destruction.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
	internal static class Lifecycle
	{
		// Live GameObjects in creation order, and live MonoBehaviours in the order they were added.
		internal static readonly List<GameObject> s_GameObjects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();

		struct PendingDestroy
		{
			public Object Target;
			public double Time;
		}

		static readonly List<PendingDestroy> s_PendingDestroys = new List<PendingDestroy>();

		internal static void Register(GameObject go)
		{
			s_GameObjects.Add(go);
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == null)
			{
				throw new ArgumentNullException("componentType");
			}
			if (go.m_Destroyed)
			{
				throw new InvalidOperationException("AddComponent on the destroyed GameObject '" + go.name + "'.");
			}
			if (!typeof(Component).IsAssignableFrom(type))
			{
				throw new ArgumentException("AddComponent: '" + type.FullName + "' is not a Component.");
			}
			if (type.IsAbstract || type == typeof(Transform) || type == typeof(Component))
			{
				Debug.LogError("AddComponent asking for invalid type '" + type.FullName + "'.");
				return null;
			}
			Component component = (Component)Activator.CreateInstance(type, true);
			component.m_GameObject = go;
			go.m_Components.Add(component);
			component.OnAddedByEngine();
			MonoBehaviour behaviour = component as MonoBehaviour;
			if (behaviour != null)
			{
				s_Behaviours.Add(behaviour);
				if (go.activeInHierarchy)
				{
					SendAwake(behaviour);
					if (behaviour.m_Enabled && !behaviour.m_Destroyed && go.activeInHierarchy)
					{
						SendOnEnable(behaviour);
					}
				}
			}
			return component;
		}

		internal static void SendAwake(MonoBehaviour behaviour)
		{
			if (behaviour.m_Awoken)
			{
				return;
			}
			behaviour.m_Awoken = true;
			Messages.Send(behaviour, "Awake");
		}

		internal static void SendOnEnable(MonoBehaviour behaviour)
		{
			if (behaviour.m_OnEnableCalled)
			{
				return;
			}
			behaviour.m_OnEnableCalled = true;
			Messages.Send(behaviour, "OnEnable");
		}

		internal static void SendOnDisable(MonoBehaviour behaviour)
		{
			if (!behaviour.m_OnEnableCalled)
			{
				return;
			}
			behaviour.m_OnEnableCalled = false;
			Messages.Send(behaviour, "OnDisable");
		}

		// The GameObjects of go's hierarchy whose activeInHierarchy follows go's (children whose activeSelf is on).
		static List<GameObject> ActiveSubtree(GameObject go)
		{
			List<GameObject> result = new List<GameObject>();
			Stack<Transform> pending = new Stack<Transform>();
			pending.Push(go.transform);
			while (pending.Count > 0)
			{
				Transform t = pending.Pop();
				result.Add(t.m_GameObject);
				for (int i = t.m_Children.Count - 1; i >= 0; i--)
				{
					if (t.m_Children[i].m_GameObject.m_ActiveSelf)
					{
						pending.Push(t.m_Children[i]);
					}
				}
			}
			return result;
		}

		// go's activeInHierarchy changed: Awake/OnEnable down the hierarchy, or OnDisable (and its coroutines stop).
		internal static void ActivationChanged(GameObject go, bool nowActive)
		{
			foreach (GameObject member in ActiveSubtree(go))
			{
				foreach (Component component in member.m_Components.ToArray())
				{
					MonoBehaviour behaviour = component as MonoBehaviour;
					if (behaviour == null || behaviour.m_Destroyed)
					{
						continue;
					}
					if (nowActive)
					{
						if (!member.activeInHierarchy)
						{
							continue;
						}
						SendAwake(behaviour);
						if (behaviour.m_Enabled && !behaviour.m_Destroyed && member.activeInHierarchy)
						{
							SendOnEnable(behaviour);
						}
					}
					else
					{
						SendOnDisable(behaviour);
						CoroutineScheduler.StopAll(behaviour);
					}
				}
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			if ((object)obj == null || obj.m_Destroyed)
			{
				return;
			}
			s_PendingDestroys.Add(new PendingDestroy { Target = obj, Time = Engine.s_Time + Math.Max(0f, delay) });
		}

		// End of frame: destroys every object whose Destroy is due (including those destroyed meanwhile).
		internal static void ProcessDestroys()
		{
			for (int pass = 0; pass < 100 && s_PendingDestroys.Count > 0; pass++)
			{
				List<Object> due = new List<Object>();
				for (int i = s_PendingDestroys.Count - 1; i >= 0; i--)
				{
					if (s_PendingDestroys[i].Time <= Engine.s_Time + 1e-9)
					{
						due.Add(s_PendingDestroys[i].Target);
						s_PendingDestroys.RemoveAt(i);
					}
				}
				if (due.Count == 0)
				{
					return;
				}
				due.Reverse();
				foreach (Object obj in due)
				{
					DestroyNow(obj);
				}
			}
		}

		internal static void ClearPending()
		{
			s_PendingDestroys.Clear();
		}

		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj.m_Destroyed)
			{
				return;
			}
			GameObject go = obj as GameObject;
			if ((object)go != null)
			{
				DestroyGameObject(go);
				return;
			}
			if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			Component component = obj as Component;
			if (component != null)
			{
				DestroyComponent(component);
				return;
			}
			// Any other Object, such as a ScriptableObject, is only marked destroyed here, whereas
			// Unity also sends a ScriptableObject its OnDisable and OnDestroy.
			obj.m_Destroyed = true;
		}

		static void DestroyComponent(Component component)
		{
			MonoBehaviour behaviour = component as MonoBehaviour;
			if (behaviour != null)
			{
				SendOnDisable(behaviour);
				if (behaviour.m_Awoken)
				{
					Messages.Send(behaviour, "OnDestroy");
				}
				CoroutineScheduler.StopAll(behaviour);
				s_Behaviours.Remove(behaviour);
			}
			component.m_Destroyed = true;
			if ((object)component.m_GameObject != null)
			{
				component.m_GameObject.m_Components.Remove(component);
			}
		}

		static void DestroyGameObject(GameObject go)
		{
			List<GameObject> members = new List<GameObject>();
			CollectAll(go.transform, members);
			foreach (GameObject member in members)
			{
				foreach (Component component in member.m_Components.ToArray())
				{
					MonoBehaviour behaviour = component as MonoBehaviour;
					if (behaviour != null && !behaviour.m_Destroyed)
					{
						SendOnDisable(behaviour);
						CoroutineScheduler.StopAll(behaviour);
					}
				}
			}
			foreach (GameObject member in members)
			{
				foreach (Component component in member.m_Components.ToArray())
				{
					MonoBehaviour behaviour = component as MonoBehaviour;
					if (behaviour != null && !behaviour.m_Destroyed && behaviour.m_Awoken)
					{
						Messages.Send(behaviour, "OnDestroy");
					}
				}
			}
			Transform root = go.transform;
			if ((object)root.m_Parent != null)
			{
				root.m_Parent.m_Children.Remove(root);
				root.m_Parent = null;
			}
			foreach (GameObject member in members)
			{
				foreach (Component component in member.m_Components)
				{
					MonoBehaviour behaviour = component as MonoBehaviour;
					if (behaviour != null)
					{
						CoroutineScheduler.StopAll(behaviour);
						s_Behaviours.Remove(behaviour);
					}
					component.m_Destroyed = true;
				}
				member.m_Destroyed = true;
				s_GameObjects.Remove(member);
			}
		}

		static void CollectAll(Transform t, List<GameObject> into)
		{
			into.Add(t.m_GameObject);
			foreach (Transform child in t.m_Children.ToArray())
			{
				CollectAll(child, into);
			}
		}

		// Destroys every live root.
		internal static void DestroyAll()
		{
			for (int pass = 0; pass < 100; pass++)
			{
				List<GameObject> roots = new List<GameObject>();
				foreach (GameObject go in s_GameObjects)
				{
					if ((object)go.transform.m_Parent == null)
					{
						roots.Add(go);
					}
				}
				if (roots.Count == 0)
				{
					return;
				}
				foreach (GameObject root in roots)
				{
					DestroyNow(root);
				}
			}
		}

		// Live GameObjects and components assignable to type, in creation order (only active ones unless asked).
		internal static IEnumerable<Object> LiveObjects(Type type, bool includeInactive)
		{
			bool wantsGameObjects = type.IsAssignableFrom(typeof(GameObject));
			foreach (GameObject go in s_GameObjects.ToArray())
			{
				if (go.m_Destroyed || (!includeInactive && !go.activeInHierarchy))
				{
					continue;
				}
				if (wantsGameObjects)
				{
					yield return go;
				}
				foreach (Component component in go.m_Components.ToArray())
				{
					if (!component.m_Destroyed && type.IsInstanceOfType(component))
					{
						yield return component;
					}
				}
			}
		}

		static bool IsRunnable(MonoBehaviour behaviour)
		{
			return !behaviour.m_Destroyed && behaviour.m_Enabled && behaviour.m_Awoken && behaviour.m_GameObject.activeInHierarchy;
		}

		// Start for every runnable behaviour not started yet, in the order they were added.
		internal static void RunStarts()
		{
			for (int pass = 0; pass < 100; pass++)
			{
				bool any = false;
				foreach (MonoBehaviour behaviour in s_Behaviours.ToArray())
				{
					if (behaviour.m_Started || !IsRunnable(behaviour))
					{
						continue;
					}
					any = true;
					behaviour.m_Started = true;
					IEnumerator routine = Messages.Send(behaviour, "Start") as IEnumerator;
					if (routine != null)
					{
						CoroutineScheduler.Start(behaviour, routine);
					}
				}
				if (!any)
				{
					return;
				}
			}
		}

		// Update, FixedUpdate or LateUpdate on every started, enabled behaviour of an active GameObject.
		internal static void RunMessage(string message)
		{
			foreach (MonoBehaviour behaviour in s_Behaviours.ToArray())
			{
				if (behaviour.m_Started && IsRunnable(behaviour) && Messages.Has(behaviour, message))
				{
					Messages.Send(behaviour, message);
				}
			}
		}

		internal static void SendApplicationPause(bool paused)
		{
			foreach (MonoBehaviour behaviour in s_Behaviours.ToArray())
			{
				if (!behaviour.m_Destroyed && behaviour.m_Awoken && behaviour.m_GameObject.activeInHierarchy)
				{
					Messages.Send(behaviour, "OnApplicationPause", paused);
				}
			}
		}
	}
}
