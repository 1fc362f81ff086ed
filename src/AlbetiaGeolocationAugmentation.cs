/*
 * An augmentation pinned to a latitude and longitude that shows its GameObject only while the
 * camera target is within a trigger radius of that point. Enable stores the GeoLocation service,
 * the coordinates, the radius, the name and the object. Check projects the coordinates into a
 * world position and compares their distance to the location's CameraTarget against the radius.
 * Inside the radius it activates and moves the object; outside it deactivates it.
 */
using UnityEngine;

namespace Albetia
{
    [System.Serializable]
    public class AlbetiaGeolocationAugmentation : AlbetiaAugmentation
    {
        private float latitude;
        private float longitude;
        private Vector3 worldPosition;
        private float triggerRadius;

        private GeoLocation location;

        /// <summary>
        /// Narrows to float. Near 51 degrees a float step is about 3.8e-6 degrees, roughly 0.4 m of
        /// latitude.
        /// </summary>
        public void Enable(GeoLocation loc, string tName, double lat, double lon, double rad, GameObject aug)
        {
            location = loc;
            latitude = (float)lat;
            longitude = (float)lon;
            triggerRadius = (float)rad;
            name = tName;
            augmentation = aug;
        }

        public void Enable(GeoLocation loc, string tName, float lat, float lon, float rad, GameObject aug)
        {
            location = loc;
            latitude = lat;
            longitude = lon;
            triggerRadius = rad;
            name = tName;
            augmentation = aug;
        }

        public float Latitude
        {
            get
            {
                return latitude;
            }
            set
            {
                latitude = value;
            }
        }

        public float Longitude
        {
            get
            {
                return longitude;
            }
            set
            {
                longitude = value;
            }
        }
        public Vector3 WorldPosition
        {
            get
            {
                return worldPosition;
            }
        }
        public float Radius
        {
            get
            {
                return triggerRadius;
            }
            set
            {
                triggerRadius = value;
            }
        }

        /// <summary>
        /// Needs location to be set. Check guards this, but direct callers must have called Enable
        /// first.
        /// </summary>
        public void UpdateLocation()
        {
            worldPosition = location.GetGeoPlaneProjectionRelative(latitude, longitude, 0d);
        }
        public override void Check()
        {
            if (location != null)
            {
                if (IsValid)
                {
                    UpdateLocation();
                    // The boundary is inclusive: with a radius of 10 and a distance of exactly 10,
                    // the object is enabled.
                    if (Vector3.Distance(worldPosition, location.CameraTarget) <= triggerRadius)
                    {
                        // Runs on every Check while inside the radius. Activation returns early
                        // once the object is active, but the position is reapplied each time.
                        Enable();
                    }
                    else
                    {
                        Disable();
                    }
                }
            }
        }
        public void Disable()
        {
            DeactivateAugmentation();
        }

        public void Enable()
        {
            ActivateAugmentation();
            SetPosition(worldPosition);
        }
    }
}
