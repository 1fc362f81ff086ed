/*
 * Finds, creates, destroys and wires the scene objects for geolocation augmentation: an
 * AlbetiaGeolocationManager, a GeoLocation, a camera found through its MoveWithCompass component,
 * and an AlbetiaAugmentationController. Setup runs Delete, SetupNewProject, Refresh and Link in
 * that order. Refresh and SilentRefresh cache a component only when exactly one exists, and
 * Refresh creates the controller when none exists. Link gives the manager its location and camera
 * and registers the manager on the controller. IsValid requires all four references.
 */
using UnityEngine;

namespace Albetia
{
	public class GeolocationSetupData : SetupData
	{
		private AlbetiaGeolocationManager		manager;
		private Camera							geoCamera;
		private GeoLocation						location;
		private AlbetiaAugmentationController	controller;

		public GeolocationSetupData()
		{

		}

		public AlbetiaAugmentationController Controller
		{
			get { return this.controller; }
		}

		public Camera GeoCamera
		{
			get { return this.geoCamera; }
		}

		public GeoLocation Location
		{
			get { return this.location; }
		}

		public AlbetiaGeolocationManager Manager
		{
			get { return this.manager; }
		}

		public void Setup()
		{
			// Delete must come first so the Refresh after SetupNewProject finds one instance of
			// each type.
			Delete ();
			SetupNewProject ();
			Refresh ();
			Link ();
		}

		public void Refresh()
		{
			// The controller is checked first and created when absent, so it exists even when the
			// rest of the module is missing.
			var aug = GameObject.FindObjectsOfType<AlbetiaAugmentationController> ();
			var mgr = GameObject.FindObjectsOfType<AlbetiaGeolocationManager> ();
			var loc = GameObject.FindObjectsOfType<GeoLocation> ();
			var cam = GameObject.FindObjectsOfType<MoveWithCompass> ();

			if (aug == null || aug.Length == 0)
			{
				GameObject newObj = new GameObject ("AlbetiaAugmentationController");
				controller = newObj.AddComponent<AlbetiaAugmentationController> ();
			}
			else if (aug.Length > 1)
			{
				Debug.LogWarning ("WARNING::GeolocationSetupData::Refresh - Duplicate AlbetiaAugmentationController Found. Please Remove Them.");
			}
			else
			{
				// With exactly one controller in the scene, it is reused rather than replaced.
				controller = aug [0];
			}

			if (mgr == null || mgr.Length == 0)
			{
				Debug.LogWarning ("WARNING::GeolocationSetupData::Refresh - No AlbetiaGeolocationManager Found. Suggest use Setup().");
			}
			else
			if (mgr.Length > 1)
			{
				Debug.LogWarning ("WARNING::GeolocationSetupData::Refresh - Duplicate AlbetiaGeolocationManager Found. Suggest use Setup().");
			}
			else
			{
				// Zero or duplicate matches keep the old reference and log a warning.
				manager = mgr [0];
			}

			if (loc == null || loc.Length == 0)
			{
				Debug.LogWarning ("WARNING::GeolocationSetupData::Refresh - No GeoLocation Found. Suggest use Setup().");
			}
			else
			if (loc.Length > 1)
			{
				Debug.LogWarning ("WARNING::GeolocationSetupData::Refresh - Duplicate GeoLocation Found. Suggest use Setup().");
			}
			else
			{
				location = loc [0];
			}

			if (cam == null || cam.Length == 0)
			{
				Debug.LogWarning ("WARNING::GeolocationSetupData::Refresh - No GeoCamera Found. Suggest use Setup().");
			}
			else
			if (cam.Length > 1)
			{
				Debug.LogWarning ("WARNING::GeolocationSetupData::Refresh - Duplicate GeoCamera Found. Suggest use Setup().");
			}
			else
			{
				// The camera is located through MoveWithCompass, so the Camera must sit on the
				// same GameObject; otherwise a warning is logged and geoCamera is left unchanged.
				Camera camera = cam [0].GetComponent<Camera> ();

				if (camera == null)
				{
					Debug.LogWarning ("WARNING::GeolocationSetupData::Refresh - No GeoCamera Found. Suggest use Setup().");
				}
				else
				{
					geoCamera = camera;
				}
			}
		}

		public void SilentRefresh()
		{
			var aug = GameObject.FindObjectsOfType<AlbetiaAugmentationController> ();
			var mgr = GameObject.FindObjectsOfType<AlbetiaGeolocationManager> ();
			var loc = GameObject.FindObjectsOfType<GeoLocation> ();
			var cam = GameObject.FindObjectsOfType<MoveWithCompass> ();

			// Only single matches are taken, with no warnings and no controller creation.
			if (aug != null && aug.Length == 1)
			{
				controller = aug [0];
			}

			if (mgr != null && mgr.Length == 1)
			{
				manager = mgr [0];
			}

			if (loc != null && loc.Length == 1)
			{
				location = loc [0];
			}

			if (cam != null && cam.Length == 1)
			{
				Camera camera = cam [0].GetComponent<Camera> ();

				if (camera != null)
				{
					geoCamera = camera;
				}
			}
		}

		public void Delete()
		{
			// hard code this reference as null. why? seems to be a bug with destroy where its not freed from memory until the next check
			// so we force remove it
			if (controller != null)
			{
				// This module's reference on the controller is cleared before the scan, so
				// RefEmptyCheck below sees it detached.
				controller.geolocationAugmentation = null;
				controller = null;
			}

			var mgr = GameObject.FindObjectsOfType<AlbetiaGeolocationManager> ();
			var loc = GameObject.FindObjectsOfType<GeoLocation> ();
			// Camera objects are found by their MoveWithCompass component; destroying that
			// GameObject also removes its Camera.
			var cam = GameObject.FindObjectsOfType<MoveWithCompass> ();
			var aug = GameObject.FindObjectsOfType<AlbetiaAugmentationController> ();

			if (mgr != null)
			{
				foreach (var obj in mgr)
				{
					if (obj != null && obj.gameObject != null)
					{
						// The manager and GeoLocation share a GameObject after SetupNewProject, so
						// the first destroy can remove both before the loc loop, which skips
						// entries that now compare null.
						GameObject.DestroyImmediate (obj.gameObject);
					}
				}
			}

			if (loc != null)
			{
				foreach (var obj in loc)
				{
					if (obj != null && obj.gameObject != null)
					{
						GameObject.DestroyImmediate (obj.gameObject);
					}
				}
			}

			if (cam != null)
			{
				foreach (var obj in cam)
				{
					if (obj != null && obj.gameObject != null)
					{
						GameObject.DestroyImmediate (obj.gameObject);
					}
				}
			}

			if (aug != null)
			{
				foreach (var obj in aug)
				{
					// A controller whose RefEmptyCheck returns false stays, so a cloud module
					// using it is not broken.
					if (obj != null && obj.gameObject != null && obj.RefEmptyCheck ())
					{
						GameObject.DestroyImmediate (obj.gameObject);
					}
				}
			}
		}

		public void Link()
		{
			// Returns at the first missing part, so nothing is wired unless manager, camera and
			// location are all cached; the controller is optional.
			if (manager == null)
			{
				Debug.LogWarning ("WARNING::GeolocationSetupData::Link - No AlbetiaGeolocationManager Found. Suggest use Setup()");
				return;
			}

			if (geoCamera == null)
			{
				Debug.LogWarning ("WARNING::GeolocationSetupData::Link - No GeoCamera Found. Suggest use Setup()");
				return;
			}

			if (location == null)
			{
				Debug.LogWarning ("WARNING::GeolocationSetupData::Link - No GeoLocation Found. Suggest use Setup()");
				return;
			}

			// set references into future settings
			manager.location = location;

			// set references into future settings
			manager.targetCamera = geoCamera;

			if (controller != null)
			{
				controller.geolocationAugmentation = manager;
			}
		}

		public bool IsValid()
		{
			// Needs all four references, including the controller that Link may skip.
			return manager != null && geoCamera != null && location != null && controller != null;
		}

		public bool IsPartialValid()
		{
			if (IsValid ())
			{
				return false;
			}

			// True when some but not all four are set; for example, controller and manager only
			// gives true.
			return manager != null || geoCamera != null || location != null || controller != null;
		}

		private void SetupNewProject()
		{
			// create a gameobject for the AlbetiaGeolocationManager script
			GameObject smgr = new GameObject ("AlbetiaGeolocationAugmentation");
			smgr.AddComponent<AlbetiaGeolocationManager> ();
			smgr.AddComponent<GeoLocation> ();

			// create a gameobject for the camera script
			GameObject camobj = new GameObject ("AlbetiaGeolocationCamera");
			camobj.AddComponent<Camera> ();
			camobj.AddComponent<MoveWithCompass> ();
		}
	}
}
