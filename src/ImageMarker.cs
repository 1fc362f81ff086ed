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
			// The header is built once and reused, so every later call returns the same GameObject
			// rather than a new one.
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
				TriggerHeader header1 = TriggerHeader.CreateOrFind (DatabaseID, data.Record.TargetID, data.Record.Width, data.Record.Height);
				triggerHeader = header1.gameObject;
			}

			return triggerHeader;
		}

		/// <summary>
		/// Scales each axis by the long/short ratio over its own aspect. For 200x100 the ratio is
		/// 2, giving width 0.5*2 = 1 and height 2*2 = 4.
		/// </summary>
		private static Vector2 GetNormalizedMarkerSize(int width, int height){
			float longestAxis = Mathf.Max(height, width);
            float shortestAxis = Mathf.Min(height, width);
			var targetRatio = longestAxis / shortestAxis;
			
			var width_inverse_ratio = (float)height / (float)width;
			var height_inverse_ratio = (float)width / (float)height;
            
			var width_padded = width_inverse_ratio * targetRatio;
            var height_padded = height_inverse_ratio * targetRatio;
			return new Vector2(width_padded, height_padded);
		}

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
