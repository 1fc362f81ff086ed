// Stand-in for Unity's UnityEngine.GL (there is no graphics device: the calls do nothing).
namespace UnityEngine
{
	public static class GL
	{
		public static void InvalidateState()
		{
		}

		public static void IssuePluginEvent(int eventID)
		{
		}
	}
}
