// Stand-in for Unity's UnityEngine.Assertions namespace (imported by src, nothing in it is used).
namespace UnityEngine.Assertions
{
	internal static class AssertionsNamespace
	{
	}
}
