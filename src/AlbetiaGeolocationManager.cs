/*
 * Manager for geolocated augmentations. AddNewAugmentation builds entries bound to the shared
 * GeoLocation field and ignores names already present. ManagerStart starts the GeoLocation service
 * with the target camera. ManagerPreUpdate refreshes each entry's world position before the base
 * Update runs Check. OnGUI draws a label button for each entry in front of the camera unless POI
 * drawing is turned off.
 */
using UnityEngine;

namespace Albetia
{
    public class AlbetiaGeolocationManager : AlbetiaAugmentationManager
    {
        /// <summary>
        /// Must be assigned before ManagerStart calls StartService, and before adding entries,
        /// since each entry captures the reference when it is created.
        /// </summary>
        public GeoLocation location;
        public Camera targetCamera;
        private bool disabledPOI;

        public void AddNewAugmentation(string name, float lat, float lon, float rad, GameObject aug)
        {
            // A duplicate name is a silent no-op. Matching uses Name, so an entry with an empty
            // name is found by its GameObject's name.
            if (Exists(name) == true)
            {
                return;
            }
            AlbetiaGeolocationAugmentation newAug = new AlbetiaGeolocationAugmentation();
            newAug.Enable(location, name, lat, lon, rad, aug);
            AddAugmentation(newAug);
        }
        public void AddNewAugmentation(string name, double lat, double lon, double rad, GameObject aug)
        {
            if (Exists(name))
            {
                return;
            }
            AlbetiaGeolocationAugmentation newAug = new AlbetiaGeolocationAugmentation();
            newAug.Enable(location, name, lat, lon, rad, aug);
            AddAugmentation(newAug);
        }
        /// <summary>
        /// The entry gets no GameObject, so it is not IsValid and Check never toggles it, but OnGUI
        /// still draws its label.
        /// </summary>
        public void AddNewAugmentation(string name, float lat, float lon, float rad)
        {
            if (Exists(name) == true)
            {
                return;
            }
            AlbetiaGeolocationAugmentation newAug = new AlbetiaGeolocationAugmentation();
            newAug.Enable(location, name, lat, lon, rad, null);
            AddAugmentation(newAug);
        }
        public bool Exists(string name)
        {
            // The foreach casts every entry, so the list must hold only
            // AlbetiaGeolocationAugmentation. Any other subtype throws InvalidCastException.
            // Matching uses Name, which falls back to the GameObject name or "NULL".
            foreach (AlbetiaGeolocationAugmentation aug in Augmentations)
            {
                if (aug != null)
                {
                    if (aug.Name == name)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public override void ManagerAwake()
        {

        }
        public override void ManagerStart()
        {
            location.StartService(targetCamera);
        }
        public override void ManagerPreUpdate()
        {
            // Positions are refreshed only while enabled. Check refreshes them again before
            // testing the radius.
            if (IsEnabled == true)
            {
                foreach (AlbetiaGeolocationAugmentation aug in Augmentations)
                {
                    if (aug != null)
                    {
                        aug.UpdateLocation();
                    }
                }
            }
        }
        public override void ManagerPostUpdate()
        {

        }
        public override void OnDisableManager()
        {
        }
        public override void OnEnableManager()
        {

        }
        /// <summary>
        /// Unity may call OnGUI several times per frame, once per GUI event, and each call
        /// recomputes every entry's location.
        /// </summary>
        private void OnGUI()
        {
            if (disabledPOI == true)
            {
                return;
            }
            if (targetCamera != null)
            {
                foreach (AlbetiaGeolocationAugmentation aug in Augmentations)
                {
                    if (aug != null)
                    {
                        aug.UpdateLocation();
                        Vector3 projPoint = targetCamera.WorldToViewportPoint(aug.WorldPosition);
                        // A positive viewport z means the point is in front of the camera; points
                        // behind it are skipped.
                        if (projPoint.z > 0f)
                        {
                            Vector3 point = targetCamera.WorldToScreenPoint(aug.WorldPosition);
                            // GUI y grows downward while screen y grows upward, hence the flip.
                            // For example, a point at (500, 400) on a 1080-high screen gives a
                            // 300x30 rect at x 350, y 695. The label shows the name and the
                            // distance from the world origin.
                            if (GUI.Button(new Rect(point.x - 150, Screen.height - (point.y - 15), 300, 30), aug.Name + "_" + Vector3.Distance(aug.WorldPosition, Vector3.zero)))
                            {

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hides only the labels; updating and Check carry on.
        /// </summary>
        public void DisablePOI()
        {
            disabledPOI = true;
        }
        public void EnablePOI()
        {
            disabledPOI = false;
        }
    }
}
