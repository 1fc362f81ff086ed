// Stand-in for Unity's UnityEngine.GUI (there is no immediate-mode GUI: nothing is ever clicked).
namespace UnityEngine
{
	public static class GUI
	{
		public static bool Button(Rect position, string text)
		{
			return false;
		}
	}
}
