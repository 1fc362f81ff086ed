// Stand-in for Vuforia's VuforiaAbstractBehaviour, VuforiaBehaviour, BackgroundPlaneAbstractBehaviour, VuforiaUnity and VuforiaRuntimeUtilities (a plain stand-in; init never fails unless the host reports an error).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
	public static class VuforiaUnity
	{
		public enum InitError
		{
			INIT_SUCCESS = 0,
			INIT_LICENSE_ERROR_INVALID_KEY = -5,
		}
	}

	public static class VuforiaRuntimeUtilities
	{
		/// <summary>False: the stand-in runs as a player on a device, not in the editor.</summary>
		public static bool IsPlayMode()
		{
			return false;
		}
	}

	/// <summary>
	/// The AR camera component. Init-error callbacks are kept and called only when the host reports
	/// an error through Vuforia.StandIn.ARCamera.ReportInitError.
	/// </summary>
	public abstract class VuforiaAbstractBehaviour : MonoBehaviour
	{
		private readonly List<Action<VuforiaUnity.InitError>> initErrorCallbacks = new List<Action<VuforiaUnity.InitError>>();

		public void RegisterVuforiaInitErrorCallback(Action<VuforiaUnity.InitError> callback)
		{
			if (callback != null)
			{
				initErrorCallbacks.Add(callback);
			}
		}

		internal void ReportInitError(VuforiaUnity.InitError error)
		{
			foreach (Action<VuforiaUnity.InitError> callback in initErrorCallbacks.ToArray())
			{
				callback(error);
			}
		}
	}

	public class VuforiaBehaviour : VuforiaAbstractBehaviour
	{
	}

	public abstract class BackgroundPlaneAbstractBehaviour : MonoBehaviour
	{
	}
}
