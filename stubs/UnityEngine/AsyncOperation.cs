// Stand-in for Unity's UnityEngine.AsyncOperation (a scene load finished by the engine stand-in's frame loop).
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_IsDone;

		public bool isDone
		{
			get { return m_IsDone; }
		}

		internal void Complete()
		{
			m_IsDone = true;
		}
	}
}
