// Stand-in for Unity's UnityEngine.Screen and ScreenOrientation (a fixed landscape screen of 1280x720).
namespace UnityEngine
{
	public enum ScreenOrientation
	{
		LandscapeLeft = 3,
		Landscape = 3,
		LandscapeRight = 4,
	}

	public static class Screen
	{
		public static int width
		{
			get { return 1280; }
		}

		public static int height
		{
			get { return 720; }
		}

		public static ScreenOrientation orientation
		{
			get { return ScreenOrientation.LandscapeLeft; }
			set { }
		}
	}
}
