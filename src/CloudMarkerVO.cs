/*
 * Builds a visual object for a cloud image marker. GenerateAsync reads the title and ID and, when
 * an image ID is present, requests that image's record. It stores the target ID and size only when
 * processing has succeeded. Every path then reports 100, builds the trigger object that Spawn
 * returns, and calls finished.
 */
using UnityEngine;
using UnityEngine.UI;
using BestHTTP;
using Vuforia;

namespace Albetia
{
	public class CloudMarkerVO : VisualObject
	{
		private enum State
		{
			success,
			error
		};

		/// <summary>
		/// Starts as error with a "NULL" target, so the trigger is built from these values when the
		/// request fails or the image was not processed.
		/// </summary>
		private State imgState = State.error;
		private string targetID = "NULL";

		private GameObject localCache;

		private int width, height;

		public CloudMarkerVO()
		{

		}

		public override void GenerateAsync(AlbetiaJSON json, System.Action<VisualObject> finished, System.Action<float> progress)
		{
			name = json["Title"].GetString();
			databaseID = json["ID"].GetInt();

			if (json["VuforiaImage"].IsNullNode())
			{
				progress(100f);
				GenerateLocalCache();
				finished(this);

				return;
			}

			int vuID = json["VuforiaImage"].GetInt();

			AlbetiaHTTPManager.Instance.Request(
				AlbetiaAPIHelper.GetAPIURL(APIEndpointType.VuforiaImage, vuID),
				(HTTPResponse resp, AlbetiaHTTPManager.RequestState state) =>
			{
				if (state != AlbetiaHTTPManager.RequestState.SUCCESS)
				{
					progress(100f);
					GenerateLocalCache();
					finished(this);
				}
				else
				{
					progress(75f);

					new AlbetiaJSON(resp.DataAsText, (fJson) => 
					{					
						// Success means the status text equals "success", the enum member's name.
						if (fJson ["ProcessStatus"].GetString().CompareTo(State.success.ToString()) == 0)
						{
							imgState = State.success;
							targetID = fJson["VuforiaData"]["target_record"]["target_id"].GetString("NULL");

							width = fJson["ImageWidth"].GetInt();
							height = fJson["ImageHeight"].GetInt();
						}
						else
						{
							imgState = State.error;
						}
						
						progress(100f);
						
						GenerateLocalCache();
						finished(this);
					}
					);
				}
				
			}, (float prog)=>
			{
				// Download progress is halved, so it fills 0 to 50 before the later 75 and 100
				// steps.
				progress(prog / 2f);

			});
		}

		public override GameObject Spawn()
		{
			return localCache;
		}	

		protected override void GenerateLocalCache()
		{
			// Spawn returns null until this has run.
			TriggerHeader prefab = TriggerHeader.CreateOrFind(databaseID, targetID, width, height);

			localCache = prefab.gameObject;
		}
	}
}
