/*
 * Wraps each cloud-recognised image target as an augmentation that stores its metadata key,
 * physical size and a permanent flag, and lets the manager match Vuforia search results to those
 * augmentations by comparing each stored metadata string with the result's UniqueTargetId. A match
 * first disables every augmentation, so only the matched one keeps a tracking behaviour, then
 * attaches tracking to its object and applies the stored size. Check drives visibility from the
 * behaviour's tracking status. Enabling the manager turns cloud recognition on through the
 * handler, then the camera, then re-enables cached behaviours; disabling destroys all behaviours
 * before turning cloud recognition off.
 */
using UnityEngine;

using Vuforia;

namespace Albetia
{
	[System.Serializable]
	public class AlbetiaImageAugmentation : AlbetiaAugmentation
	{
		private string metaData;
		private bool onPermanent;
		private Vector2 size;
		private ImageTargetBehaviour behave = null;

		public AlbetiaImageAugmentation(string name, GameObject aug, Vector2 size, bool onPerm, string metaData) 
		{
			this.name = name;
			this.augmentation = aug;
			this.size = size;
			this.onPermanent = onPerm;
			this.metaData = metaData;
		}

		public string MetaData
		{
			get 
			{
				return metaData;
			}

			set 
			{
				metaData = value;
			}
		}

		public bool OnPermanent
		{
			get 
			{
				return onPermanent;
			}

			set 
			{
				onPermanent = value;
			}
		}

		public Vector2 Size
		{
			get 
			{
				return size;
			}

			set
			{
				size = value;
			}
		}

		/// <summary>
		/// Asks the target finder to track the search result using this augmentation's object; if
		/// the tracker or object is missing, or the returned behaviour is not an
		/// ImageTargetBehaviour, nothing changes.
		/// </summary>
		public void Enable(ObjectTracker tracker, TargetFinder.TargetSearchResult result)
		{
			if (augmentation != null && tracker != null)
			{
				ImageTargetBehaviour obj = tracker.TargetFinder.EnableTracking(result, augmentation.gameObject) as ImageTargetBehaviour;

				if (obj == null)
				{
					return;
				}

				ActivateAugmentation();
				// Size is stored as (width, height), so y sets height and x sets width; a size of
				// (2, 1) gives width 2 and height 1.
				obj.SetHeight(size.y);
				obj.SetWidth(size.x);

				// The previous behaviour is destroyed before the new one is stored, so each
				// augmentation holds at most one tracking behaviour.
				if (behave != null)
				{
					TrackerManager.Instance.GetStateManager().DestroyTrackableBehavioursForTrackable(behave.Trackable, false);
					behave = null;
				}

				behave = obj;
			}
		}

		/// <summary>
		/// Runs every check. A non-permanent augmentation is shown only while its behaviour is
		/// enabled and TRACKED. Any other status or an absent behaviour leads to deactivation, with
		/// no change on statuses not listed. A permanent one stays as Enable and Disable left it.
		/// </summary>
		public override void Check()
		{
			// remove a cached target
			if (!onPermanent && IsValid)
			{
				if (behave != null && behave.enabled)
				{
					if (behave.CurrentStatus == Vuforia.TrackableBehaviour.Status.NOT_FOUND) // target was lost, or not found
					{
						DeactivateAugmentation();
					}
					else if (behave.CurrentStatus == Vuforia.TrackableBehaviour.Status.TRACKED) // target was found (GOOD!)
					{
						ActivateAugmentation();
					}
					else if (behave.CurrentStatus == Vuforia.TrackableBehaviour.Status.UNDEFINED)
					{
						DeactivateAugmentation();
					}
				}
				else
				{
					DeactivateAugmentation();
				}
			}
			else if (!onPermanent)
			{
				// Reached when a non-permanent augmentation is not valid, so it is hidden whatever
				// its tracking state.
				DeactivateAugmentation();
			}
		}

		/// <summary>
		/// After this, the cached behaviour is gone, so the parameterless Enable does nothing until
		/// a new search result calls the other Enable.
		/// </summary>
		public void Disable()
		{
			if (IsValid)
			{
				DeactivateAugmentation();

				if (behave != null)
				{
					TrackerManager.Instance.GetStateManager().DestroyTrackableBehavioursForTrackable(behave.Trackable, false);
					behave = null;
				}
			}
		}

		// Main Manager
		public void Enable()
		{
			// Only re-enables a behaviour that still exists; it never creates one.
			if (behave != null)
			{
				behave.enabled = true;
			}
		}
	}

    [System.Serializable]
    public class AlbetiaImageTargetManager : AlbetiaAugmentationManager
    {
        // hide unity editor
        [HideInInspector]
        public AlbetiaVuforiaCloudHandler handler;
        public VuforiaAbstractBehaviour arBehave;
        /// <summary>
        /// Local view of the camera state, starting true; it changes only through EnableCamera and
        /// DisableCamera here, not when the controller's camera is switched elsewhere.
        /// </summary>
        private bool isCameraRunning = true;

        public bool EnableNewTracker(ObjectTracker tracker, TargetFinder.TargetSearchResult result)
        {
            foreach (AlbetiaImageAugmentation aug in Augmentations)
            {
                if (aug == null)
                {
                    continue;
                }

                // The first augmentation whose metadata equals the target id wins; with no match
                // the method returns false and leaves every existing behaviour untouched.
                if (aug.MetaData == result.UniqueTargetId)
                {
                    // Disabling all first destroys the behaviour of any earlier target, so only
                    // one image target is tracked at a time.
                    DisableAllTrackers();
                    aug.Enable(tracker, result);
                    return true;
                }
            }

            return false;
        }

        public bool Exists(string metaData)
        {
            foreach (AlbetiaImageAugmentation aug in Augmentations)
            {
                if (aug == null)
                {
                    continue;
                }

                if (aug.MetaData == metaData)
                {
                    return true;
                }
            }

            return false;
        }

        public void AddNewAugmentation(string metaData, bool permanent, Vector2 size, GameObject aug)
        {
            // A second augmentation with metadata already present is ignored, so metadata acts as
            // a unique key.
            if (aug != null && !Exists(metaData))
            {
				aug.SetActive(true);
                AlbetiaImageAugmentation augmentation = new AlbetiaImageAugmentation(aug.name, aug, size, permanent, metaData);
                this.AddAugmentation(augmentation);
				// The object is left inactive after registration; it is shown only once tracking
				// activates it.
				aug.SetActive(false);
            }
        }

        public GameObject FindExistingAugmentation(string metaData)
        {
            foreach (AlbetiaImageAugmentation aug in Augmentations)
            {
                if (aug == null)
                {
                    continue;
                }

                // Unlike Exists, this uses CompareTo, which is culture-sensitive rather than
                // ordinal, so rare strings may compare differently from ==.
                if (aug.MetaData.CompareTo(metaData) == 0)
                {
                    return aug.Augmentation;
                }
            }

            return null;
        }

		public override void ManagerAwake()
		{
		}

		public override void ManagerPreUpdate()
		{
		}

		public override void ManagerPostUpdate()
		{
		}

        public override void ManagerStart()
        {
        }

        /// <summary>
        /// Order: cloud recognition, then camera, then re-enabling cached behaviours.
        /// </summary>
        public override void OnEnableManager()
        {
            if (handler != null)
            {
                handler.EnableCloudAR();
            }

            EnableCamera();

            EnableAllTrackers();
        }

        public override void OnDisableManager()
        {
            DisableAllTrackers();

            if (handler != null)
            {
                handler.DisableCloudAR();
            }
        }

        // Main Manager
		public void DisableTracker(TargetFinder.TargetSearchResult result)
        {
            foreach (AlbetiaImageAugmentation aug in Augmentations)
            {
                if (aug == null)
                {
                    continue;
                }

                if (aug.MetaData == result.UniqueTargetId)
                {
                    aug.Disable();
                }
            }
        }

        public  void DisableAllTrackers()
        {
            foreach (AlbetiaImageAugmentation aug in Augmentations)
            {
                if (aug == null)
                {
                    continue;
                }

                aug.Disable();
            }
        }

        public void EnableAllTrackers()
        {
            foreach (AlbetiaImageAugmentation aug in Augmentations)
            {
                if (aug == null)
                {
                    continue;
                }

                aug.Enable();
            }
        }

        /// <summary>
        /// The controller is called only when this manager's flag says the camera is off, and the
        /// flag is set true either way.
        /// </summary>
        public void EnableCamera()
        {
            if (!isCameraRunning)
            {
                AlbetiaAugmentationController.Instance.EnableARCamera();
            }

            isCameraRunning = true;
        }

        public void DisableCamera()
        {
            if (isCameraRunning)
            {
                AlbetiaAugmentationController.Instance.DisableARCamera();
            }

            isCameraRunning = false;
        }
    }
}
