// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager (scenes are the builders registered with Engine).
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		// The load happens at the end of the current frame (the next one when called between frames).
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
		{
			if (!Engine.HasScene(sceneBuildIndex))
			{
				Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been registered.");
				return null;
			}
			AsyncOperation operation = new AsyncOperation();
			Engine.RequestSceneLoad(sceneBuildIndex, operation);
			return operation;
		}
	}
}
