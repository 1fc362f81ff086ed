// Stand-in for Unity's UnityEngine.Sprite (engine stand-in; nothing draws, so a sprite keeps only its name).
namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		internal Sprite()
		{
		}
	}
}
