// Stand-in for Unity's UnityEngine.Time (game time advanced by the engine stand-in's fixed 1/60 s frames).
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Time
	{
		const float Step = (float)Engine.FixedStep;

		public static float time
		{
			get { return (float)Engine.s_Time; }
		}

		public static float deltaTime
		{
			get { return Step; }
		}

		public static float smoothDeltaTime
		{
			get { return Step; }
		}

		public static float fixedDeltaTime
		{
			get { return Step; }
			set { }
		}

		public static int frameCount
		{
			get { return Engine.s_FrameCount; }
		}
	}
}
