/*
 * Finds a scene object by the string set in its CylinderMarkerTracker component; FindMarkerTracker
 * returns the first matching GameObject, or null when none matches.
 */
using UnityEngine;
using UnityEngine.Assertions;
using Vuforia;

namespace Albetia
{
    public class CylinderMarkerTracker : MonoBehaviour
    {
        public string trackerName;

        public static GameObject FindMarkerTracker(string name)
        {
            CylinderMarkerTracker[] trackers = GameObject.FindObjectsOfType<CylinderMarkerTracker>();

            foreach (CylinderMarkerTracker tracker in trackers)
            {
                if (tracker.trackerName == name)
                {
                    return tracker.gameObject;
                }
            }

            return null;
        }
    }
}
