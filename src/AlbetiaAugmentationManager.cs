using UnityEngine;
using System.Collections.Generic;


namespace Albetia
{
    /// <summary>
    /// This class acts as a Manager for the Albetia SDK. It holds, manages and updates all attached Albetia augmentations.
    /// Contains general functions that pertain to the functionality of the Albetia SDK.
    /// </summary>
    public abstract class AlbetiaAugmentationManager : MonoBehaviour
    {
        [SerializeField]
        private List<AlbetiaAugmentation> augmentations = new List<AlbetiaAugmentation>();
        [SerializeField]
        private bool enabledManager = true;
        [SerializeField]
        public bool disableOnAwake = true;

        /// <summary>
        /// Usage instead of Monobehaviour's Awake
        /// The Monobehaviour floow is Awake, Start, FixedUpdate, Update, LateUpdate, OnGUI
        /// </summary>
        public abstract void ManagerAwake();

        /// <summary>
        /// Usage instead of Monobehaviour's Start
        /// The Monobehaviour floow is Awake, Start, FixedUpdate, Update, LateUpdate, OnGUI
        /// </summary>
        public abstract void ManagerStart();

        /// <summary>
        /// Usage instead of Monobehaviour's Update
        /// The Monobehaviour floow is Awake, Start, FixedUpdate, Update, LateUpdate, OnGUI
        /// </summary>
        public abstract void ManagerPreUpdate();

        /// <summary>
        /// Called after Albetia Augmentations are updated.
        /// </summary>
        public abstract void ManagerPostUpdate();
        
        /// <summary>
        /// This function is called when the augmentation manager is Enabled.
        /// This allows games to resume functionality if necessary.
        /// </summary>
        public abstract void OnEnableManager();
        /// <summary>
        /// This function is called when the augmentation manager is Disabled
        /// This allows games to pause functionality if necessary. 
        /// </summary>
        public abstract void OnDisableManager();
        
        /// <summary>
        /// Adds a new Albetia Augmentation to the list of Augmentations to manage
        /// </summary>
        public void AddAugmentation(AlbetiaAugmentation aug)
        {
            if (aug != null)
            {
                // Null is ignored; duplicates are allowed.
                augmentations.Add(aug);
            }
        }

        private void Awake()
        {
            if (disableOnAwake == true)
            {
                // DisableAR runs before ManagerAwake, so a subclass gets OnDisableManager before
                // its own ManagerAwake.
                DisableAR();
            }
            ManagerAwake();
        }
        private void Start()
        {
            ManagerStart();
        }
        
        private void Update()
        {
            // Pre- and post-update hooks run every frame even while disabled; only Check is gated.
            ManagerPreUpdate();

            if (enabledManager == true)
            {
                // Entries are not null-checked here, so the list must hold no null while enabled.
                // Adding or removing entries from inside Check makes foreach throw
                // InvalidOperationException.
                foreach (AlbetiaAugmentation aug in augmentations)
                {
                    aug.Check();
                }
            }

            ManagerPostUpdate();
        }
        
        /// <summary>
        /// Returns list of all augmentations managed by this manager.
        /// </summary>
        public List<AlbetiaAugmentation> Augmentations
        {
            get
            {
                return augmentations;
            }
        }
        /// <summary>
        /// Returns a list of all currently active augmentations
        /// </summary>
        public List<AlbetiaAugmentation> ActiveAugmentations
        {
            get
            {
                // A new list is built on every call; null entries are skipped.
                List<AlbetiaAugmentation> ret = new List<AlbetiaAugmentation>();
                foreach (AlbetiaAugmentation aug in augmentations)
                {
                    if (aug != null)
                    {
                        if (aug.IsActive)
                        {
                            ret.Add(aug);
                        }
                    }
                }
                return ret;
            }
        }

        /// <summary>
        /// Removes an augmentation at the index. Does not destroy the augmentation
        /// </summary>
        public void Remove(int index)
        {
            if (index >= 0)
            {
                // Out-of-range indices are ignored silently. Later entries shift down by one.
                if (index < Count)
                {
                    augmentations.RemoveAt(index);
                }
            }
        }
        
        /// <summary>
        /// Removes the augmentation at the index and destroys the GameObject associated with this augmentation
        /// </summary>
        public void RemoveClean(int index)
        {
            if (index >= 0)
            {
                if (index < Count)
                {
                    if (augmentations[index] != null)
                    {
                        if (augmentations[index].IsValid)
                        {
                            // DestroyImmediate destroys at once rather than at the end of the
                            // frame, so the object is gone before this method returns.
                            Object.DestroyImmediate(augmentations[index].Augmentation);
                        }
                    }
                    // Null entries are removed as well.
                    augmentations.RemoveAt(index);
                }
            }
        }

        /// <summary>
        /// Disables all augmentations attached to this manager.
        /// </summary>
        public void DisableAllAugments()
        {
            // Only hides objects. If the manager is enabled, the next Check may show them again.
            foreach (AlbetiaAugmentation aug in augmentations)
            {
                if (aug != null)
                {
                    aug.DeactivateAugmentation();
                }
            }
        }

        /// <summary>
        /// Enables all augments updating. Effectively re-enables this manager.
        /// Calls OnEnableManager function.
        /// </summary>
        public void EnableAR()
        {
            // The flag is set before the callback, so OnEnableManager already sees IsEnabled true.
            enabledManager = true;
            OnEnableManager();
        }

        /// <summary>
        /// Disables all augments updating. Effectively disables Albetia SDK for this
        /// albeit still tracking Mobile input functionality. Calls OnDisableManager
        /// function.
        /// </summary>
        public void DisableAR()
        {
            // Check is stopped first, then everything is hidden, then the subclass is told.
            enabledManager = false;
            DisableAllAugments();
            OnDisableManager();
        }

        public bool IsEnabled
        {
            get
            {
                return enabledManager;
            }
        }

        /// <summary>
        /// Returns the number of augmentations in this manager's augmentation list.
        /// </summary>
        public int Count
        {
            get
            {
                return augmentations.Count;
            }
        }

        /// <summary>
        /// Disables and removes all augmentations. Clears the list of all augmentations.
        /// </summary>
        public void Clear()
        {
            // Objects are hidden before references are dropped. They are not destroyed and stay in
            // the scene inactive.
            DisableAllAugments();
            augmentations.Clear();
        }

        /// <summary>
        /// Returns a boolean determining if an active augmentation exists.
        /// </summary>
        public bool IsAugmenting
        {
            get
            {
                // Equivalent to ActiveAugmentations.Count > 0; that property already filtered
                // nulls and inactive entries.
                foreach (AlbetiaAugmentation aug in ActiveAugmentations)
                {
                    if (aug != null)
                    {
                        if (aug.IsActive)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }
    }
}
