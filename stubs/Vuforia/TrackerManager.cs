// Stand-in for Vuforia's TrackerManager, Tracker, ObjectTracker, StateManager and TargetFinder (a plain stand-in; no image is recognised, the host hands in cloud results).
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
	public class TrackerManager
	{
		private static TrackerManager instance;

		private readonly ObjectTracker objectTracker = new ObjectTracker();
		private readonly StateManager stateManager = new StateManager();

		public static TrackerManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new TrackerManager();
				}
				return instance;
			}
		}

		/// <summary>The object tracker; null for a kind of tracker the stand-in does not have.</summary>
		public T GetTracker<T>() where T : Tracker
		{
			return objectTracker as T;
		}

		public StateManager GetStateManager()
		{
			return stateManager;
		}

		internal static void Reset()
		{
			instance = null;
		}
	}

	public abstract class Tracker
	{
		public bool Start()
		{
			return true;
		}
	}

	public class ObjectTracker : Tracker
	{
		private readonly TargetFinder targetFinder = new TargetFinder();

		public ObjectTracker()
		{
			Start();
		}

		public TargetFinder TargetFinder
		{
			get { return targetFinder; }
		}
	}

	public class StateManager
	{
		/// <summary>
		/// Destroys the behaviour that tracks the trackable, and its GameObject when asked. The
		/// destruction takes effect at the end of the frame, as Object.Destroy does.
		/// </summary>
		public void DestroyTrackableBehavioursForTrackable(Trackable trackable, bool destroyGameObject = true)
		{
			TrackableBehaviour behaviour = TrackableBehaviour.BehaviourOf(trackable);
			if (behaviour == null)
			{
				return;
			}

			if (destroyGameObject)
			{
				Object.Destroy(behaviour.gameObject);
			}
			else
			{
				Object.Destroy(behaviour);
			}
		}
	}

	public class TargetFinder
	{
		public enum InitState
		{
			INIT_SUCCESS = 2,
			INIT_ERROR_NO_NETWORK_CONNECTION = -1,
			INIT_ERROR_SERVICE_NOT_AVAILABLE = -2
		}

		public enum UpdateState
		{
			UPDATE_ERROR_AUTHORIZATION_FAILED = -1,
			UPDATE_ERROR_PROJECT_SUSPENDED = -2,
			UPDATE_ERROR_NO_NETWORK_CONNECTION = -3,
			UPDATE_ERROR_SERVICE_NOT_AVAILABLE = -4,
			UPDATE_ERROR_BAD_FRAME_QUALITY = -5,
			UPDATE_ERROR_UPDATE_SDK = -6,
			UPDATE_ERROR_TIMESTAMP_OUT_OF_RANGE = -7,
			UPDATE_ERROR_REQUEST_TIMEOUT = -8
		}

		/// <summary>One cloud match.</summary>
		public struct TargetSearchResult
		{
			public string UniqueTargetId;
			public string MetaData;

			public TargetSearchResult(string uniqueTargetId, string metaData)
			{
				UniqueTargetId = uniqueTargetId;
				MetaData = metaData;
			}
		}

		private readonly List<ImageTargetBehaviour> enabled = new List<ImageTargetBehaviour>();

		/// <summary>
		/// Adds an ImageTargetBehaviour for the result to the GameObject, named by its
		/// UniqueTargetId and TRACKED, since the camera is seeing the target now.
		/// </summary>
		public ImageTargetAbstractBehaviour EnableTracking(TargetSearchResult result, GameObject gameObject)
		{
			if (gameObject == null)
			{
				return null;
			}

			ImageTargetBehaviour behaviour = gameObject.AddComponent<ImageTargetBehaviour>();
			behaviour.TrackableName = result.UniqueTargetId;
			behaviour.SetStatus(TrackableBehaviour.Status.TRACKED);

			enabled.RemoveAll(b => b == null);
			enabled.Add(behaviour);
			return behaviour;
		}

		/// <summary>Destroys every behaviour EnableTracking made, and their GameObjects when asked.</summary>
		public void ClearTrackables(bool destroyGameObjects = true)
		{
			foreach (ImageTargetBehaviour behaviour in enabled)
			{
				if (behaviour == null)
				{
					continue;
				}

				if (destroyGameObjects)
				{
					Object.Destroy(behaviour.gameObject);
				}
				else
				{
					Object.Destroy(behaviour);
				}
			}

			enabled.Clear();
		}
	}
}
