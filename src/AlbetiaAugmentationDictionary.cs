using UnityEngine;
using System.Collections.Generic;

namespace Albetia
{
    // this class is used to forward static information about an augmentation
    // from the external web service to the unity interface in order
    // to build the runtime augmentation.
    //
    // this is specific to image target augmentations
    [System.Serializable]
    public class ImageTargetAugmentationReal
    {
        public string metaData;

        public bool permanentOn;

        public float width;
        public float height;

        public GameObject augmentation;

        public void Create(AlbetiaImageTargetManager manager)
        {
            if (manager == null || augmentation == null)
            {
                return;
            }

            // A fresh instance of the prefab is given to the manager, so the serialized template
            // itself is never activated. Width and height become the target size in x and y.
            manager.AddNewAugmentation(metaData, permanentOn, new Vector2(width, height), Object.Instantiate(augmentation));
        }

        public bool IsValid
        {
            get
            {
                return (augmentation != null);
            }
        }

        public string Name
        {
            get
            {
                if (IsValid)
                {
                    return augmentation.name;
                }

                return "NULL";
            }

            set
            {
                if (IsValid)
                {
                    augmentation.name = value;
                }
            }
        }
    }

    // this class is used to forward static information about an augmentation
    // from the external web service to the unity interface in order
    // to build the runtime augmentation.
    //
    // this is specific to geolocation augmentations
    [System.Serializable]
    public class GeolocationAugmentationReal
    {
        /// <summary>
        /// triggerName must be unique because Exists matches on it.
        /// </summary>
        public string triggerName; //since we cant have two of the same name, we can use the level of the augmentation

        public float latitude;
        public float longitude;
        public float altitude;
        public float radius;

        public GameObject augmentation;

        public void Create(AlbetiaGeolocationManager manager)
        {
            if (manager == null || augmentation == null)
            {
                return;
            }

            // Altitude is not passed to the manager.
            manager.AddNewAugmentation(triggerName, latitude, longitude, radius, Object.Instantiate(augmentation));
        }

        public bool IsValid
        {
            get
            {
                return (augmentation != null);
            }
        }

        public string Name
        {
            get
            {
                if (IsValid)
                {
                    return augmentation.name;
                }

                return "NULL";
            }

            set
            {
                if (IsValid)
                {
                    augmentation.name = value;
                }
            }
        }
    }

    //not used, yet
    [System.Serializable]
    public class BeaconAugmentationReal
    {
        public string name;
        public string minorID;
        public string majorID;

        public GameObject augmentation;

        public void Create(AlbetiaBeaconManager manager)
        {
            if (manager == null || augmentation == null)
            {
                return;
            }

            // This passes minorID before majorID.
            manager.AddNewAugmentation(name, minorID, majorID, Object.Instantiate(augmentation));
        }

        public bool IsValid
        {
            get
            {
                return (augmentation != null);
            }
        }

        public string Name
        {
            get
            {
                if (IsValid)
                {
                    return augmentation.name;
                }

                return "NULL";
            }

            set
            {
                if (IsValid)
                {
                    augmentation.name = value;
                }
            }
        }
    }

    // this class is used to load the information for external web services
    // unto the runtime instance of the augmentation itself.
    // when the scene loads (Within the Start() function), the runtime class will take
    // the list of augmentations below and will add them to the relevant manager
    [System.Serializable]
    public class AlbetiaAugmentationRuntime
    {
        [SerializeField]
        List<ImageTargetAugmentationReal> runtimeImageTargets = new List<ImageTargetAugmentationReal>();

        [SerializeField]
        List<GeolocationAugmentationReal> runtimeGeoTargets = new List<GeolocationAugmentationReal>();

        // Not used, yet
        [SerializeField]
        List<BeaconAugmentationReal> runtimeBeaconTargets = new List<BeaconAugmentationReal>();

        // Actually sets up the augmentations
        public void Setup(AlbetiaAugmentationController controllerInstance)
        {
            // Setup runs from the controller's Start. Each valid entry is handed to its manager,
            // and a null manager makes Create a no-op. The lists are then emptied, so a second
            // call adds nothing.
            if (controllerInstance == null)
            {
                return;
            }

            // go through image targets and attempt to create them
            foreach (ImageTargetAugmentationReal aug in runtimeImageTargets)
            {
                if (aug == null)
                {
                    continue;
                }

                // check if this object is real - has a GameObject attached
                if (aug.IsValid)
                {
                    aug.Create(controllerInstance.cloudAugmentation);
                }
            }

            foreach (GeolocationAugmentationReal aug in runtimeGeoTargets)
            {
                if (aug == null)
                {
                    continue;
                }

                // check if this object is real - has a GameObject attached
                if (aug.IsValid)
                {
                    aug.Create(controllerInstance.geolocationAugmentation);
                }
            }

            foreach (BeaconAugmentationReal aug in runtimeBeaconTargets)
            {
                if (aug == null)
                {
                    continue;
                }

                // check if this object is real - has a GameObject attached
                if (aug.IsValid)
                {

                    aug.Create(controllerInstance.beaconAugmentation);
                }
            }

            // clear out current runtime variables
            runtimeImageTargets.Clear();
            runtimeGeoTargets.Clear();
            runtimeBeaconTargets.Clear();
        }

        // Image Target Related Functions
        #region ImageTargetRelated
        public void AddRuntimeAugmentation(ImageTargetAugmentationReal aug)
        {
            // Entries without a GameObject are rejected. Duplicates are not checked here, so
            // callers use Exists first.
            if (aug != null && aug.IsValid)
            {
                runtimeImageTargets.Add(aug);
            }
        }

        /// <summary>
        /// This throws if aug is null, because aug.metaData is read without a check.
        /// </summary>
        public bool Exists(ImageTargetAugmentationReal aug)
        {
            foreach (ImageTargetAugmentationReal augmentation in runtimeImageTargets)
            {
                if (augmentation == null)
                {
                    continue;
                }

                if (augmentation.metaData == aug.metaData)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion //ImageTargetRelated

        // Geolocation Target Related Functions
        #region GeolocationRelated
        public void AddRuntimeAugmentation(GeolocationAugmentationReal aug)
        {
            if (aug != null && aug.IsValid)
            {
                runtimeGeoTargets.Add(aug);
            }
        }

        public bool Exists(GeolocationAugmentationReal aug)
        {
            foreach (GeolocationAugmentationReal augmentation in runtimeGeoTargets)
            {
                if (augmentation == null)
                {
                    continue;
                }

                if (augmentation.triggerName == aug.triggerName)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion //GeolocationRelated

        // Beacon Target Related Functions
        #region BeaconRelated
        public void AddRuntimeAugmentation(BeaconAugmentationReal aug)
        {
            if (aug != null && aug.IsValid)
            {
                runtimeBeaconTargets.Add(aug);
            }
        }

        public bool Exists(BeaconAugmentationReal aug)
        {
            foreach (BeaconAugmentationReal augmentation in runtimeBeaconTargets)
            {
                if (augmentation == null)
                {
                    continue;
                }

                if (augmentation.name == aug.name)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion //BeaconRelated

        // Helpful functions for debuging purposes
        #region Helpers
        public int Count
        {
            get
            {
                return (runtimeImageTargets.Count + runtimeGeoTargets.Count + runtimeBeaconTargets.Count);
            }
        }

        public int ImageTargetCount
        {
            get
            {
                return runtimeImageTargets.Count;
            }
        }

        public int GeolocationCount
        {
            get
            {
                return runtimeGeoTargets.Count;
            }
        }

        public int BeaconCount
        {
            get
            {
                return runtimeBeaconTargets.Count;
            }
        }

        /// <summary>
        /// The live list is returned, not a copy, so changes to it affect what Setup creates.
        /// </summary>
        public List<ImageTargetAugmentationReal> ImageTargets
        {
            get
            {
                return runtimeImageTargets;
            }
        }

        public List<GeolocationAugmentationReal> GeolocationTargets
        {
            get
            {
                return runtimeGeoTargets;
            }
        }

        public List<BeaconAugmentationReal> BeaconTargets
        {
            get
            {
                return runtimeBeaconTargets;
            }
        }
        #endregion
    }
}
