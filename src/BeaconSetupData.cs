/*
 * Builds, finds and wires the three scene objects a beacon augmentation needs: an
 * AlbetiaBeaconManager, a camera object carrying BeaconCamera, and an
 * AlbetiaAugmentationController. Setup runs Delete, SetupNewProject, Refresh and Link in that
 * order: old objects go first, new ones are created, the fields are filled by searching the scene
 * by type, and only then can Link connect them. The cached fields change only when exactly one
 * object of a kind is found, and IsValid and IsPartialValid read those fields.
 */
using UnityEngine;
using Albetia;

namespace Albetia
{
    /// <summary>
    /// Holds required information to setup and control an AR Beacon Instace
    /// </summary>
    public class BeaconSetupData : SetupData
    {

        private AlbetiaAugmentationController controller;
        private AlbetiaBeaconManager manager;
        private Camera arCam;

        public void Setup()
        {
            // Delete comes first so that the objects created by SetupNewProject are the only
            // managers and cameras Refresh can find; leftovers would make Refresh warn about
            // duplicates and not take the new objects.
            Delete();
            SetupNewProject();
            Refresh();
            Link();
        }

        public void Refresh()
        {
            AlbetiaAugmentationController[] controllers = GameObject.FindObjectsOfType<AlbetiaAugmentationController>();
            AlbetiaBeaconManager[] managers = GameObject.FindObjectsOfType<AlbetiaBeaconManager>();
            BeaconCamera[] cameras = GameObject.FindObjectsOfType<BeaconCamera>();

            // A field is assigned only when exactly one object is found; on zero or duplicates it
            // keeps whatever it held before, so a stale reference can outlive the warning.
            if (managers == null || managers.Length == 0)
            {
                Debug.LogWarning("WARNING::BeaconSetupData::Refresh - No AlbetiaBeaconManager Found. Suggest use Setup().");
            }
            else if (managers.Length > 1)
            {
                Debug.LogWarning("WARNING::BeaconSetupData::Refresh - Duplicate AlbetiaBeaconManager Found. Suggest use Setup().");
            }
            else
            {
                manager = managers[0];
            }

            if (cameras == null || cameras.Length == 0)
            {
                Debug.LogWarning("WARNING::BeaconSetupData::Refresh - No BeaconCamera Found. Suggest use Setup().");
            }
            else if (cameras.Length > 1)
            {
                Debug.LogWarning("WARNING::BeaconSetupData::Refresh - Duplicate BeaconCamera Found. Suggest use Setup().");
            }
            else
            {
                // BeaconCamera and Camera are separate components, so a BeaconCamera without a
                // Camera on the same object gets the same warning as none found.
                Camera foundCam = cameras[0].GetComponent<Camera>();

                // is this a camera?
                if (foundCam == null)
                {
                    Debug.LogWarning("WARNING::BeaconSetupData::Refresh - No BeaconCamera Found. Suggest use Setup().");
                }
                else
                {
                    arCam = foundCam;
                }
            }

            // controller doesn't have to exist so we might as well create it here
            if (controllers == null || controllers.Length == 0)
            {
                // Unlike the manager and camera, a missing controller is created here, so after
                // Refresh the scene holds at least one controller.
                GameObject controllerObject = new GameObject("AlbetiaAugmentationController");
                controller = controllerObject.AddComponent<AlbetiaAugmentationController>();
            }
            else if (controllers.Length > 1)
            {
                Debug.LogWarning("WARNING::BeaconSetupData::Refresh - Duplicate AlbetiaAugmentationController Found. Please Remove Them.");
            }
            else
            {
                controller = controllers[0];
            }
        }

        /// <summary>
        /// Does the same search as Refresh but without warnings and without creating a controller,
        /// so it can run repeatedly without changing the scene.
        /// </summary>
        public void SilentRefresh()
        {
            AlbetiaAugmentationController[] controllers = GameObject.FindObjectsOfType<AlbetiaAugmentationController>();
            AlbetiaBeaconManager[] managers = GameObject.FindObjectsOfType<AlbetiaBeaconManager>();
            BeaconCamera[] cameras = GameObject.FindObjectsOfType<BeaconCamera>();

            if (managers != null && managers.Length == 1)
            {
                manager = managers[0];
            }

            if (cameras != null && cameras.Length == 1)
            {
                Camera foundCam = cameras[0].GetComponent<Camera>();

                // is this a camera?
                if (foundCam != null)
                {
                    arCam = foundCam;
                }
            }

            if (controllers != null && controllers.Length == 1)
            {
                controller = controllers[0];
            }
        }

        public void Delete()
        {
            // unlink
            if (controller != null)
            {
                // The controller loses its manager link before anything is destroyed, and the
                // field is cleared so that only a controller found again by Refresh gets relinked.
                controller.beaconAugmentation = null;
                controller = null;
            }

            // The manager and arCam fields are not cleared here; after DestroyImmediate, Unity's
            // overloaded null comparison makes them equal to null, so IsValid and Link treat them
            // as missing.
            AlbetiaAugmentationController[] controllers = GameObject.FindObjectsOfType<AlbetiaAugmentationController>();
            AlbetiaBeaconManager[] managers = GameObject.FindObjectsOfType<AlbetiaBeaconManager>();
            BeaconCamera[] cameras = GameObject.FindObjectsOfType<BeaconCamera>();

            if (managers != null)
            {
                foreach (AlbetiaBeaconManager manager in managers)
                {
                    if (manager != null && manager.gameObject != null)
                    {
                        GameObject.DestroyImmediate(manager.gameObject);
                    }
                }
            }

            if (cameras != null)
            {
                foreach (BeaconCamera cam in cameras)
                {
                    if (cam != null && cam.gameObject != null)
                    {
                        GameObject.DestroyImmediate(cam.gameObject);
                    }
                }
            }

            if (controllers != null)
            {
                foreach (AlbetiaAugmentationController con in controllers)
                {
                    // Controllers are destroyed only when RefEmptyCheck returns true, so a
                    // controller it rejects stays in the scene and Refresh will reuse it.
                    if (con != null && con.gameObject != null && con.RefEmptyCheck())
                    {
                        GameObject.DestroyImmediate(con.gameObject);
                    }
                }
            }
        }

        public void Link()
        {
            // Both manager and camera are required; if either is missing, Link warns and returns,
            // leaving earlier links untouched, while the controller link below is optional.
            if (manager == null)
            {
                Debug.LogWarning("WARNING::BeaconSetupData::Link - No AlbetiaBeaconManager Found. Suggest use Setup()");
                return;
            }

            if (arCam == null)
            {
                Debug.LogWarning("WARNING::BeaconSetupData::Link - No BeaconCamera Found. Suggest use Setup()");
                return;
            }

            // FindChild with a plain name searches only direct children, so ViewTarget must remain
            // an immediate child of the camera or targetPosition becomes null.
            manager.targetPosition = arCam.gameObject.transform.FindChild("ViewTarget");
            manager.cam = arCam.gameObject.GetComponent<BeaconCamera>();

            if (controller != null)
            {
                controller.beaconAugmentation = manager;
            }
        }

        public AlbetiaBeaconManager Manager
        {
            get { return manager; }
        }

        public Camera BeaconCamera
        {
            get { return arCam; }
        }

        public AlbetiaAugmentationController Controller
        {
            get { return controller; }
        }

        public bool IsValid()
        {
            return manager != null && arCam != null && controller != null;
        }

        /// <summary>
        /// Allows us to check to see if we have a partial setup of this class (i.e. user deleted one or more objects)
        /// </summary>
        /// <returns></returns>
        public bool IsPartialValid()
        {
            // Example: manager and camera present but controller deleted gives IsValid false and
            // this true; all three missing, or all three present, gives false.
            if (IsValid())
            {
                return false;
            }

            return manager != null || arCam != null || controller != null;
        }

        private void SetupNewProject()
        {
            // These objects are created but not stored, so Refresh must run afterwards to pick
            // them up by type.
            GameObject beaconManager = new GameObject("AlbetiaBeaconAugmentation");
            beaconManager.AddComponent<AlbetiaBeaconManager>();

            GameObject arCameraObject = new GameObject("AlbetiaBeaconCamera");
            arCameraObject.AddComponent<BeaconCamera>(); // needed to track it with AlbetiaBeaconManager
            arCameraObject.AddComponent<Camera>(); // needed for the camera

            GameObject viewTarget = new GameObject("ViewTarget");
            // The world position is set while the object has no parent; assigning the parent keeps
            // it, and the new camera sits at the origin, so the target ends 10 units behind it on
            // z.
            viewTarget.transform.position = new Vector3(0.0f, 0.0f, -10.0f);
            viewTarget.transform.parent = arCameraObject.transform;
        }
    }
}
