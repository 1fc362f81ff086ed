// Part of the engine stand-in (no Unity counterpart): finds and sends Unity messages (Awake, Update, ...) by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		// The most derived method of that name taking the given parameter types, private or public.
		internal static MethodInfo Find(Type type, string message, Type[] parameters)
		{
			lock (s_Cache)
			{
				Dictionary<string, MethodInfo> methods;
				if (!s_Cache.TryGetValue(type, out methods))
				{
					methods = new Dictionary<string, MethodInfo>();
					s_Cache[type] = methods;
				}
				MethodInfo method;
				if (!methods.TryGetValue(message, out method))
				{
					for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					{
						method = t.GetMethod(message, Flags, null, parameters, null);
						if (method != null)
						{
							break;
						}
					}
					methods[message] = method;
				}
				return method;
			}
		}

		internal static bool Has(MonoBehaviour behaviour, string message)
		{
			return Find(behaviour.GetType(), message, Type.EmptyTypes) != null;
		}

		// Sends a message taking no argument; returns what the method returned (null when missing or failed).
		internal static object Send(MonoBehaviour behaviour, string message)
		{
			return Invoke(behaviour, Find(behaviour.GetType(), message, Type.EmptyTypes), null);
		}

		internal static object Send(MonoBehaviour behaviour, string message, bool argument)
		{
			return Invoke(behaviour, Find(behaviour.GetType(), message, new Type[] { typeof(bool) }), new object[] { argument });
		}

		static object Invoke(MonoBehaviour behaviour, MethodInfo method, object[] arguments)
		{
			if (method == null)
			{
				return null;
			}
			try
			{
				return method.Invoke(behaviour, arguments);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			return null;
		}
	}
}
