// The Vuforia stand-in's own driver (not part of Vuforia): the host and tests say what the camera sees.
using UnityEngine;

namespace Vuforia.StandIn
{
	public static class ARCamera
	{
		/// <summary>Every live TrackableBehaviour named target goes TRACKED. Returns how many did.</summary>
		public static int See(string target)
		{
			return SetStatus(target, TrackableBehaviour.Status.TRACKED);
		}

		/// <summary>Every live TrackableBehaviour named target goes NOT_FOUND. Returns how many did.</summary>
		public static int Lose(string target)
		{
			return SetStatus(target, TrackableBehaviour.Status.NOT_FOUND);
		}

		/// <summary>
		/// The cloud matched a target: every live, enabled, initialised and scanning cloud
		/// recognition component hands the result to its handlers. Returns how many did (0: nothing
		/// happened).
		/// </summary>
		public static int Cloud(string targetId, string metadata)
		{
			TargetFinder.TargetSearchResult result = new TargetFinder.TargetSearchResult(targetId, metadata);
			int count = 0;

			foreach (CloudRecoAbstractBehaviour reco in Object.FindObjectsOfType<CloudRecoAbstractBehaviour>())
			{
				if (reco != null && reco.enabled && reco.gameObject.activeInHierarchy && reco.DeliverResult(result))
				{
					count++;
				}
			}

			return count;
		}

		/// <summary>Calls the init-error callbacks of every live AR camera component with the error.</summary>
		public static void ReportInitError(VuforiaUnity.InitError error)
		{
			foreach (VuforiaAbstractBehaviour behaviour in Object.FindObjectsOfType<VuforiaAbstractBehaviour>())
			{
				if (behaviour != null)
				{
					behaviour.ReportInitError(error);
				}
			}
		}

		/// <summary>Forgets the camera, renderer and tracker singletons.</summary>
		public static void Reset()
		{
			CameraDevice.Reset();
			VuforiaRenderer.Reset();
			TrackerManager.Reset();
		}

		private static int SetStatus(string target, TrackableBehaviour.Status status)
		{
			int count = 0;

			foreach (TrackableBehaviour behaviour in Resources.FindObjectsOfTypeAll<TrackableBehaviour>())
			{
				if (behaviour != null && behaviour.TrackableName == target)
				{
					behaviour.SetStatus(status);
					count++;
				}
			}

			return count;
		}
	}
}
