// Stand-in for Unity's UnityEngine.YieldInstruction, Coroutine and WaitForSeconds.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Done;

		// What the coroutine waits for; checked after Update.
		internal int m_WaitFrame;
		internal double m_WaitUntilTime = double.NegativeInfinity;
		internal Coroutine m_WaitCoroutine;
		internal AsyncOperation m_WaitOperation;

		internal Coroutine()
		{
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}
}
