// Stand-in for Unity's UnityEngine.Canvas (nothing is drawn).
namespace UnityEngine
{
	public class Canvas : Behaviour
	{
		public static void ForceUpdateCanvases()
		{
		}
	}
}
