/*
 * Describes an image-marker trigger whose target record is parsed from the "VuforiaImage" node,
 * completing at once. Spawning builds one header GameObject and caches it. A record named "NULL"
 * yields an inactive placeholder, an existing cloud augmentation for the target ID is reused, and
 * otherwise a header sized to the record's width and height is created.
 */
using UnityEngine;

namespace Albetia
{
	[System.Obsolete ("Module Replaced. Objects now handled via VisualObject though SceneManager.")]
	public class ImageMarkerFactory : StreamFactory
	{
		public override StreamObject NewObject()
		{
			return new ImageMarker();
		}
	}

	[System.Obsolete ("Module Replaced. Objects now handled via VisualObject though SceneManager.")]
	public class ImageMarker : StreamObject
	{
		private AlbetiaImage image;
		private CloudData data = new CloudData();

		private GameObject triggerHeader;

		public ImageMarker() : base(APIEndpointType.Trigger)
		{
		}

		protected override void ParseData(AlbetiaJSONValue json)
		{
			data.Parse (json.GetNode ("VuforiaImage"));
			Complete ();
		}

		public override GameObject SpawnVisual()
		{
			// Later calls skip this block and return the cached header, so repeated spawns of this
			// marker give back the same object.
			if (triggerHeader == null) {
				// INVALID MARKER
				if(data.Record.Name.CompareTo("NULL") == 0)  {
					triggerHeader = new GameObject ("INVALID_TRIGGER_" + ObjectTitle);
					TriggerHeader header = triggerHeader.AddComponent<TriggerHeader> ();	

					triggerHeader.SetActive (false);
					return triggerHeader;
				}

				GameObject aug = AlbetiaAugmentationController.Instance.cloudAugmentation.FindExistingAugmentation (data.Record.TargetID);

				if (aug != null) {
					triggerHeader = aug;
					return triggerHeader;
				}

				// CreateOrFind builds the header's Parent and registers it with the cloud augmentation.
				TriggerHeader targetHeader = TriggerHeader.CreateOrFind (DatabaseID, data.Record.TargetID, data.Record.Width, data.Record.Height);
				triggerHeader = targetHeader.gameObject;
			}

			return triggerHeader;
		}

		/// <summary>
		/// Its data parameter shadows the CloudData field, so inside this method only the fetch
		/// result is visible.
		/// </summary>
		private void OnFetchComplete(string url, AlbetiaWWWData data)
		{
			if (data.IsValid) {
				image = data.Image;
			}
		}

		public CloudData VuforiaImage
		{
			get{
				return data;
			}
		}

		public AlbetiaImage Filename
		{
			get { return image; }
		}
	}
}
