// Stand-in for Unity's UnityEngine.Screen and ScreenOrientation (a fixed landscape screen, sized by Engine.SetScreen).
namespace UnityEngine
{
	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		Landscape = 3,
		LandscapeRight = 4,
		AutoRotation = 5,
	}

	public static class Screen
	{
		internal const int DefaultWidth = 1280;
		internal const int DefaultHeight = 720;

		internal static int s_Width = DefaultWidth;
		internal static int s_Height = DefaultHeight;

		public static int width
		{
			get { return s_Width; }
		}

		public static int height
		{
			get { return s_Height; }
		}

		public static ScreenOrientation orientation
		{
			get { return ScreenOrientation.LandscapeLeft; }
			set { }
		}
	}
}
