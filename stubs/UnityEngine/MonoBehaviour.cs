// Stand-in for Unity's UnityEngine.MonoBehaviour (engine stand-in: messages found by reflection, coroutines).
using System.Collections;
using UnityEngine.StandIn;

namespace UnityEngine
{
	/// <summary>
	/// Enabled changes send OnEnable or OnDisable only after Awake, while active.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		internal bool m_Started;
		internal bool m_OnEnableCalled;

		internal override void EnabledChanged()
		{
			if (m_Destroyed || !m_Awoken || (object)m_GameObject == null || !m_GameObject.activeInHierarchy)
			{
				return;
			}
			if (m_Enabled)
			{
				Lifecycle.SendOnEnable(this);
			}
			else
			{
				Lifecycle.SendOnDisable(this);
			}
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return CoroutineScheduler.Start(this, routine);
		}
	}
}
