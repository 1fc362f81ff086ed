using UnityEngine;
using Vuforia;

public class CameraScanlineFix : MonoBehaviour
{
	public CameraScanlineFix()
	{

	}

	/// <summary>
	/// Runs only outside play mode, as VuforiaRuntimeUtilities reports it. The state is invalidated
	/// after the native event so Unity does not assume stale GL state.
	/// </summary>
	void OnPostRender()
	{
		if (!VuforiaRuntimeUtilities.IsPlayMode())
		{
			//Invoke native side to update video background
			//texture
			GL.IssuePluginEvent(-1);
			GL.InvalidateState();
		}
	}
}
