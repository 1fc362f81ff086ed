/*
 * Describes a flat image object. With a "File" node, parsing registers a per-ID callback for that
 * file, starts its fetch and records the event URL, and the object completes only when the
 * callback hands back the file's image. Without a file it completes at once. Spawning a complete
 * object builds one hidden template plane with the image texture and an optional open-URL click
 * action, then returns an active clone of it on each call.
 */
using System;

using UnityEngine;

namespace Albetia
{
	[System.Obsolete ("Module Replaced. Objects now handled via VisualObject though SceneManager.")]
	public class Object2DFactory : StreamFactory
	{
		public override StreamObject NewObject()
		{
			return new Object2D ();
		}
	}

	[System.Obsolete ("Module Replaced. Objects now handled via VisualObject though SceneManager.")]
	public class Object2D : StreamObject
	{
		private AlbetiaImage image;
		private string url;

		private GameObject spawnedObject;

		public Object2D() : base(APIEndpointType.ARContent)
		{
		}

		protected override void ParseData(AlbetiaJSONValue json)
		{
			// get the URL
			if (!json.GetNode ("File").IsNullNode ()) {
				int databaseID = json.GetNode ("File").GetInt ();

				// Registered before the fetch begins, so the callback is already in place when the
				// file object arrives.
				CMSApplication.Instance.ApplicationData.AddCallback (APIEndpointType.File, databaseID, OnFetchComplete);
				RegisterDownloadTracker(CMSApplication.Instance.Fetcher.FetchAPI (APIEndpointType.File, databaseID,
                    AlbetiaWWWTaskManager.TaskType.STATIC_PREFETCH));

				url = json.GetNode ("Event").GetNode ("URL").GetString ();
			}else{
				Complete ();
			}
		}

		public override GameObject SpawnVisual()
		{
			if (IsComplete) {
				if (spawnedObject == null) {
					GameObject obj = AlbetiaHelper.GetPlane (false);
					obj.name = ObjectTitle;

					Material mat = AlbetiaMaterialHelper.GetStandardShader(true, true, false);

					if (image != null) {
						mat.mainTexture = image.Tex;
					}

					obj.GetComponent<Renderer>().material = mat;

					spawnedObject = obj;

					if (!string.IsNullOrEmpty (url)) {
						AlbetiaClickableObject clickComponent = spawnedObject.AddComponent <AlbetiaClickableObject> ();
						clickComponent.SetAction (new OpenURLAction (url));
					}

					spawnedObject.SetActive (false);
				}

				GameObject newObj = MonoBehaviour.Instantiate (spawnedObject);

				if (!string.IsNullOrEmpty (url)) {
					newObj.GetComponent <AlbetiaClickableObject> ().SetAction (new OpenURLAction (url));
				}

				newObj.SetActive (true);

				return newObj;
			}

			// Before completion, the base placeholder named after the database ID is returned.
			return base.SpawnVisual ();
		}

		private void OnFetchComplete(StreamObject obj)
		{
			// Stream casts to ObjectFile, so a callback object of any other type throws an
			// InvalidCastException.
			image = obj.Stream<ObjectFile> ().Image;
			Complete ();
		}

		public AlbetiaImage Image
		{
			get { return image; }
		}
	}
}
