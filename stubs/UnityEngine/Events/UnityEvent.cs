// Stand-in for Unity's UnityEngine.Events.UnityAction, UnityEvent and UnityEvent<T0> (engine stand-in; runtime listeners only).
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		// Listeners run in the order added; a listener added or removed during Invoke takes effect from the next Invoke.
		// An exception from a listener propagates to the caller, as in Unity.
		internal static void Call<TAction>(List<TAction> listeners, System.Action<TAction> call)
		{
			foreach (TAction listener in listeners.ToArray())
			{
				call(listener);
			}
		}
	}

	public class UnityEvent : UnityEventBase
	{
		private readonly List<UnityAction> m_Listeners = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			m_Listeners.Add(call);
		}

		public void Invoke()
		{
			Call(m_Listeners, l => l());
		}
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		private readonly List<UnityAction<T0>> m_Listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call)
		{
			m_Listeners.Add(call);
		}

		public void Invoke(T0 arg0)
		{
			Call(m_Listeners, l => l(arg0));
		}
	}
}
