// Stand-in for Vuforia's TrackableBehaviour, Trackable and ITrackableEventHandler (a plain stand-in; statuses change only when the host says the camera saw or lost a target).
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
	/// <summary>
	/// Something the camera can track. The stand-in's trackable is the behaviour's own handle.
	/// </summary>
	public interface Trackable
	{
	}

	public interface ITrackableEventHandler
	{
		void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
	}

	/// <summary>
	/// A component that follows one trackable. Its status starts at NOT_FOUND and changes through
	/// SetStatus (called by the target finder and by Vuforia.StandIn.ARCamera), which notifies the
	/// registered handlers with the previous and the new status.
	/// </summary>
	public abstract class TrackableBehaviour : MonoBehaviour
	{
		public enum Status
		{
			NOT_FOUND = -1,
			UNDEFINED = 0,
			DETECTED = 1,
			TRACKED = 2,
			EXTENDED_TRACKED = 3
		}

		private sealed class Handle : Trackable
		{
			public readonly TrackableBehaviour Behaviour;

			public Handle(TrackableBehaviour behaviour)
			{
				Behaviour = behaviour;
			}
		}

		[SerializeField]
		protected string mTrackableName = string.Empty;

		private Status status = Status.NOT_FOUND;
		private Handle trackable;
		private readonly List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();

		/// <summary>The target's name; the GameObject's name while none was set.</summary>
		public string TrackableName
		{
			get { return string.IsNullOrEmpty(mTrackableName) ? gameObject.name : mTrackableName; }
			set { mTrackableName = value; }
		}

		public Status CurrentStatus
		{
			get { return status; }
		}

		public Trackable Trackable
		{
			get
			{
				if (trackable == null)
				{
					trackable = new Handle(this);
				}
				return trackable;
			}
		}

		/// <summary>Registers a handler once; registering it again changes nothing.</summary>
		public void RegisterTrackableEventHandler(ITrackableEventHandler handler)
		{
			if (handler != null && !handlers.Contains(handler))
			{
				handlers.Add(handler);
			}
		}

		public bool UnregisterTrackableEventHandler(ITrackableEventHandler handler)
		{
			return handlers.Remove(handler);
		}

		/// <summary>
		/// Sets the status; when it differs from the current one, every registered handler gets
		/// (previous, new).
		/// </summary>
		public void SetStatus(Status newStatus)
		{
			if (newStatus == status)
			{
				return;
			}

			Status previous = status;
			status = newStatus;

			foreach (ITrackableEventHandler handler in handlers.ToArray())
			{
				handler.OnTrackableStateChanged(previous, newStatus);
			}
		}

		/// <summary>The behaviour behind a trackable handed out by Trackable, or null.</summary>
		internal static TrackableBehaviour BehaviourOf(Trackable trackable)
		{
			Handle handle = trackable as Handle;
			return handle != null ? handle.Behaviour : null;
		}
	}

	/// <summary>An image target; nothing reads its physical size back, so none is kept.</summary>
	public abstract class ImageTargetAbstractBehaviour : TrackableBehaviour
	{
		public bool SetWidth(float width)
		{
			return true;
		}

		public bool SetHeight(float height)
		{
			return true;
		}
	}

	public class ImageTargetBehaviour : ImageTargetAbstractBehaviour
	{
	}

	public abstract class CylinderTargetAbstractBehaviour : TrackableBehaviour
	{
	}
}
