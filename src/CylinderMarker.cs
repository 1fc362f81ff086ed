/*
 * Describes a cylinder-marker trigger with no extra data. Parsing completes immediately, and
 * spawning returns a trigger header for the database ID, handed to the tracker named "default"
 * when one exists.
 */
using UnityEngine;

namespace Albetia
{
	[System.Obsolete ("Module Replaced. Objects now handled via VisualObject though SceneManager.")]
	public class CylinderMarkerFactory : StreamFactory
	{
		public override StreamObject NewObject()
		{
			return new CylinderMarker();
		}
	}

	[System.Obsolete ("Module Replaced. Objects now handled via VisualObject though SceneManager.")]
	public class CylinderMarker : StreamObject
	{
		public CylinderMarker() : base (APIEndpointType.Trigger)
		{
		}

		protected override void ParseData(AlbetiaJSONValue json)
		{
			Complete ();
		}

		public override GameObject SpawnVisual()
		{
			TriggerHeader triggerHeader = TriggerHeader.CreateOrFind (DatabaseID, string.Empty);
			GameObject headerObject = triggerHeader.gameObject;

			// When no tracker or handler is found, the header is still returned, just without the
			// SetChild call.
			GameObject marker = CylinderMarkerTracker.FindMarkerTracker("default");

			if (marker != null) {
				AlbetiaVuforiaObjectHandler vuforiaHandler = marker.GetComponent <AlbetiaVuforiaObjectHandler> ();

				if (vuforiaHandler != null) {
					vuforiaHandler.SetChild (triggerHeader);
				}
			}

			return headerObject;
		}
	}
}
