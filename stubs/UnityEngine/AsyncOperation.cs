// Stand-in for Unity's UnityEngine.AsyncOperation (a scene load finished by the engine stand-in's frame loop).
using System;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_IsDone;

		public bool isDone
		{
			get { return m_IsDone; }
		}

		public float progress
		{
			get { return m_IsDone ? 1f : 0f; }
		}

		public bool allowSceneActivation { get; set; }

		public int priority { get; set; }

		public event Action<AsyncOperation> completed;

		public AsyncOperation()
		{
			allowSceneActivation = true;
		}

		internal void Complete()
		{
			m_IsDone = true;
			Action<AsyncOperation> handler = completed;
			if (handler != null)
			{
				try
				{
					handler(this);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}
}
