/*
 * Finds, creates, destroys and wires the scene objects for cloud image recognition: an
 * AlbetiaImageTargetManager, a CloudRecoBehaviour with an AlbetiaVuforiaCloudHandler, a
 * VuforiaBehaviour camera and an AlbetiaAugmentationController. Setup runs Delete,
 * SetupNewProject, Refresh and Link in that order. Refresh caches each component only when exactly
 * one exists, and creates the controller when none exists. Link hands the manager to the handler
 * and controller and the VuforiaBehaviour to the manager. IsValid requires all five cached
 * references.
 */
using UnityEngine;

namespace Albetia
{
	[System.Serializable]
	public class CloudSetupData : SetupData
	{
		private AlbetiaImageTargetManager		manager;
		private Vuforia.CloudRecoBehaviour		recoBehaviour;
		private AlbetiaVuforiaCloudHandler		handler;
		private Vuforia.VuforiaBehaviour		behaviour;
		private AlbetiaAugmentationController	controller;

		public CloudSetupData()
		{

		}

		/// <summary>
		/// The order matters: Delete clears old objects so Refresh finds exactly the fresh ones,
		/// and Link needs those references cached.
		/// </summary>
		public void Setup()
		{
			Delete ();
			SetupNewProject ();
			Refresh ();
			Link ();
		}

		public void Refresh()
		{
			// Each lookup scans the scene for objects of one type; the arrays are checked
			// separately below.
			var img = GameObject.FindObjectsOfType<AlbetiaImageTargetManager> ();
			var reco = GameObject.FindObjectsOfType<Vuforia.CloudRecoBehaviour> ();
			var handle = GameObject.FindObjectsOfType<AlbetiaVuforiaCloudHandler> ();
			var vufor = GameObject.FindObjectsOfType<Vuforia.VuforiaBehaviour> ();
			var aug = GameObject.FindObjectsOfType<AlbetiaAugmentationController> ();

			if (img == null || img.Length == 0)
			{
				Debug.LogWarning ("WARNING::CloudSetupData::Refresh - No AlbetiaImageTargetManager Found. Suggest use Setup()");
			}
			else
			if (img.Length > 1)
			{
				Debug.LogWarning ("WARNING::CloudSetupData::Refresh - Duplicate AlbetiaImageTargetManager Found. Suggest use Setup()");
			}
			else
			{
				// A reference is replaced only when exactly one match exists; zero or duplicate
				// matches log a warning and keep the old value.
				manager = img [0];
			}

			if (reco == null || reco.Length == 0)
			{
				Debug.LogWarning ("WARNING::CloudSetupData::Refresh - No CloudRecoBehaviour Found. Suggest use Setup()");
			}
			else
			if (reco.Length > 1)
			{
				Debug.LogWarning ("WARNING::CloudSetupData::Refresh - Duplicate CloudRecoBehaviour Found. Suggest use Setup()");
			}
			else
			{
				recoBehaviour = reco [0];
			}

			if (handle == null || handle.Length == 0)
			{
				Debug.LogWarning ("WARNING::CloudSetupData::Refresh - No AlbetiaVuforiaCloudHandler Found. Suggest use Setup()");
			}
			else
			if (handle.Length > 1)
			{
				Debug.LogWarning ("WARNING::CloudSetupData::Refresh - Duplicate AlbetiaVuforiaCloudHandler Found. Suggest use Setup()");
			}
			else
			{
				handler = handle [0];
			}

			if (vufor == null || vufor.Length == 0)
			{
				Debug.LogWarning ("WARNING::CloudSetupData::Refresh - No VuforiaBehaviour Found. Suggest use Setup()");
			}
			else
			if (vufor.Length > 1)
			{
				Debug.LogWarning ("WARNING::CloudSetupData::Refresh - Duplicate VuforiaBehaviour Found. Suggest use Setup()");
			}
			else
			{
				behaviour = vufor [0];
			}

			// The controller is the only part Refresh creates when it is missing; every other
			// missing part only logs a warning. GeolocationSetupData looks up the same controller
			// type.
			if (aug == null || aug.Length == 0)
			{
				GameObject newObj = new GameObject ("AlbetiaAugmentationController");
				controller = newObj.AddComponent<AlbetiaAugmentationController> ();
			}
			else
			if (aug.Length > 1)
			{
				Debug.LogWarning ("WARNING::CloudSetupData::Refresh - Duplicate AlbetiaAugmentationController Found. Please Remove Them.");
			}
			else
			{
				controller = aug [0];
			}
		}

		/// <summary>
		/// Same lookup as Refresh but with no warnings and no controller creation. This suits
		/// repeated calls from AlbetiaSetupHelper.
		/// </summary>
		public void SilentRefresh()
		{
			// Zero or duplicate matches leave the cached field unchanged, so an earlier reference
			// survives.
			var img = GameObject.FindObjectsOfType<AlbetiaImageTargetManager> ();
			var reco = GameObject.FindObjectsOfType<Vuforia.CloudRecoBehaviour> ();
			var handle = GameObject.FindObjectsOfType<AlbetiaVuforiaCloudHandler> ();
			var vufor = GameObject.FindObjectsOfType<Vuforia.VuforiaBehaviour> ();
			var aug = GameObject.FindObjectsOfType<AlbetiaAugmentationController> ();

			if (img != null && img.Length == 1)
			{
				manager = img [0];
			}

			if (reco != null && reco.Length == 1)
			{
				recoBehaviour = reco [0];
			}

			if (handle != null && handle.Length == 1)
			{
				handler = handle [0];
			}

			if (vufor != null && vufor.Length == 1)
			{
				behaviour = vufor [0];
			}

			if (aug != null && aug.Length == 1)
			{
				controller = aug [0];
			}
		}

		public void Delete()
		{
			// hard code this reference as null. why? seems to be a bug with destroy where its not freed from memory until the next check
			// so we force remove it
			if (controller != null)
			{
				// This module's reference on the controller is cleared first; the controller
				// object is destroyed below only if its RefEmptyCheck returns true.
				controller.cloudAugmentation = null;
				controller = null;
			}

			// The scan runs after the controller reference is cleared, so the RefEmptyCheck below
			// sees this module already detached.
			var img = GameObject.FindObjectsOfType<AlbetiaImageTargetManager> ();
			var reco = GameObject.FindObjectsOfType<Vuforia.CloudRecoBehaviour> ();
			var handle = GameObject.FindObjectsOfType<AlbetiaVuforiaCloudHandler> ();
			var vufor = GameObject.FindObjectsOfType<Vuforia.VuforiaBehaviour> ();
			var aug = GameObject.FindObjectsOfType<AlbetiaAugmentationController> ();

			if (img != null)
			{
				foreach (var obj in img)
				{
					if (obj != null && obj.gameObject != null)
					{
						// DestroyImmediate removes the object at once, so the Refresh that follows
						// in Setup no longer finds it.
						GameObject.DestroyImmediate (obj.gameObject);
					}
				}
			}

			if (reco != null)
			{
				foreach (var obj in reco)
				{
					if (obj != null && obj.gameObject != null)
					{
						GameObject.DestroyImmediate (obj.gameObject);
					}
				}
			}

			if (handle != null)
			{
				foreach (var obj in handle)
				{
					if (obj != null && obj.gameObject != null)
					{
						GameObject.DestroyImmediate (obj.gameObject);
					}
				}
			}

			if (vufor != null)
			{
				foreach (var obj in vufor)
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
					// A controller whose RefEmptyCheck returns false is left in the scene.
					if (obj != null && obj.gameObject != null && obj.RefEmptyCheck ())
					{
						GameObject.DestroyImmediate (obj.gameObject);
					}
				}
			}
		}

		/// <summary>
		/// Returns at the first missing part, so nothing is wired unless all four are cached; a
		/// missing controller is tolerated and skipped.
		/// </summary>
		public void Link()
		{
			if (manager == null)
			{
				Debug.LogWarning ("WARNING::CloudSetupData::Link - No AlbetiaImageTargetManager Found. Suggest use Setup()");
				return;
			}

			if (recoBehaviour == null)
			{
				Debug.LogWarning ("WARNING::CloudSetupData::Link - No CloudRecoBehaviour Found. Suggest use Setup()");
				return;
			}

			if (handler == null)
			{
				Debug.LogWarning ("WARNING::CloudSetupData::Link - No AlbetiaVuforiaCloudHandler Found. Suggest use Setup()");
				return;
			}

			if (behaviour == null)
			{
				Debug.LogWarning ("WARNING::CloudSetupData::Link - No VuforiaBehaviour Found. Suggest use Setup()");
				return;
			}

			// set references into cloud recognition
			handler.manager = manager;

			// set references into image target
			manager.arBehave = behaviour;

			if (controller != null)
			{
				controller.cloudAugmentation = manager;
			}
		}

		public AlbetiaImageTargetManager TargetManager
		{
			get { return this.manager; }
		}

		public AlbetiaVuforiaCloudHandler Handler
		{
			get { return this.handler; }
		}

		public Vuforia.CloudRecoBehaviour RecoBehaviour
		{
			get { return this.recoBehaviour; }
		}

		public Vuforia.VuforiaBehaviour AugBehaviour
		{
			get { return this.behaviour; }
		}

		public AlbetiaAugmentationController Controller
		{
			get { return this.controller; }
		}

		public bool IsValid()
		{
			// Includes the controller, which Link may skip, so a linked module can still report
			// invalid.
			return manager != null && handler != null && behaviour != null && recoBehaviour != null && controller != null;
		}

		/// <summary>
		/// True when some but not all five references are set; for example, manager and handler
		/// found but no camera gives true.
		/// </summary>
		public bool IsPartialValid()
		{
			if (IsValid ())
			{
				return false;
			}

			return manager != null || handler != null || behaviour != null || recoBehaviour != null || controller != null;
		}

		/// <summary>
		/// Creates three GameObjects; the controller is not made here but by Refresh when none
		/// exists.
		/// </summary>
		private void SetupNewProject()
		{
			// create a gameobject for the AlbetiaImageTargetManager script
			GameObject imgmgr = new GameObject ("AlbetiaCloudAugmentation");
			imgmgr.AddComponent<AlbetiaImageTargetManager> ();

			// the cloud handler reads the CloudRecoBehaviour on its own object
			GameObject cloud = new GameObject ("AlbetiaCloudRecognition");
			cloud.AddComponent<Vuforia.CloudRecoBehaviour> ();
			cloud.AddComponent<AlbetiaVuforiaCloudHandler> ();

			// create a gameobject for the AR camera
			GameObject camobj = new GameObject ("AlbetiaARCamera");
			camobj.AddComponent<Camera> ();
			camobj.AddComponent<Vuforia.VuforiaBehaviour> ();
		}
	}
}
