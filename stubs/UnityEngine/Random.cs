// Stand-in for Unity's UnityEngine.Random.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_Random = new System.Random();
		static readonly object s_Lock = new object();

		public static float value
		{
			get
			{
				lock (s_Lock)
				{
					return (float)s_Random.NextDouble();
				}
			}
		}

		// min and max both included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}
	}
}
