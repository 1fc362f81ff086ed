/*
 * Base type for one managed augmentation. It wraps a GameObject and an optional name, and gives
 * activation toggles, a validity test and positioning that act only when a GameObject is set.
 * Subclasses supply Check, which decides when to call ActivateAugmentation or
 * DeactivateAugmentation. CloneSelf swaps the held object for a fresh copy and hides the old one.
 */
using UnityEngine;

namespace Albetia
{
    [System.Serializable]
    public abstract class AlbetiaAugmentation
    {
        protected GameObject augmentation;
        protected string name;

        /// <summary>
        /// Uses activeInHierarchy, so an object whose own flag is on still reads as inactive under
        /// an inactive parent.
        /// </summary>
        public bool IsActive
        {
            get
            {
                if (augmentation != null)
                {
                    return augmentation.activeInHierarchy;
                }
                return false;
            }
        }

        public GameObject Augmentation
        {
            get
            {
                return augmentation;
            }
        }

        public string Name
        {
            get
            {
                // Resolution order is the explicit name, then the GameObject's name, then "NULL".
                // For example, an empty name with an object called "Statue" yields "Statue".
                if (string.IsNullOrEmpty(name))
                {
                    if (augmentation != null)
                    {
                        return augmentation.name;
                    }
                }
                else
                {
                    return name;
                }
                return "NULL";
            }
        }

        public void ActivateAugmentation()
        {
            // The early return tests activeInHierarchy, not activeSelf. An object hidden only by
            // its parent still gets SetActive(true), which sets its own flag.
            if (augmentation != null && augmentation.activeInHierarchy == true)
            {
                return;
            }
            Debug.Log("Activating Augmentation: " + Name);
            if (augmentation != null)
            {
                Debug.Log("Activating Augmentation SUCESS: " + Name);
                augmentation.SetActive(true);
            }
        }
        public void DeactivateAugmentation()
        {
            // With no GameObject this falls through, logs the first message and changes nothing.
            // Under an inactive parent it still clears its own flag.
            if (augmentation != null && augmentation.activeSelf == false)
            {
                return;
            }
            Debug.Log("Deactivating Augmentation: " + Name);
            if (augmentation != null)
            {
                Debug.Log("Deactivating Augmentation SUCCESS: " + Name);
                augmentation.SetActive(false);
            }
        }

        public bool IsValid
        {
            get
            {
                return augmentation != null;
            }
        }

        public abstract void Check();

        public void CloneSelf()
        {
            if (augmentation != null)
            {
                // The copy becomes the held object, so later activate, deactivate and position
                // calls act on the copy, while the original stays in the scene deactivated.
                GameObject holder = Object.Instantiate(augmentation);
                augmentation.SetActive(false);
                augmentation = holder;
            }
        }
        public void SetPosition(Vector3 newPos)
        {
            if (augmentation != null)
            {
                augmentation.transform.position = newPos;
            }
        }
    }
}
