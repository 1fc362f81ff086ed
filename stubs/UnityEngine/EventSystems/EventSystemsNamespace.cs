// Stand-in for Unity's UnityEngine.EventSystems namespace (imported by src, nothing in it is used).
namespace UnityEngine.EventSystems
{
	internal static class EventSystemsNamespace
	{
	}
}
