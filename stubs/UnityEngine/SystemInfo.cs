// Stand-in for Unity's UnityEngine.SystemInfo (engine stand-in; describes the machine the stand-in runs on, which has no sensors).

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static bool supportsGyroscope { get { return false; } }
	}
}
