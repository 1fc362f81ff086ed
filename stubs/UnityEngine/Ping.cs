// Stand-in for Unity's UnityEngine.Ping (engine stand-in; only this machine answers, at once; any other address never does).
namespace UnityEngine
{
	public sealed class Ping
	{
		private bool m_Local;

		public Ping(string address)
		{
			m_Local = LocalNetwork.IsLocalHost(address);
		}

		public bool isDone { get { return true; } }

		/// <summary>Round trip in milliseconds: 0 for this machine, -1 (no answer) for any other address.</summary>
		public int time { get { return m_Local ? 0 : -1; } }
	}
}
