/*
 * Registers beacon augmentations under unique names, moves each to the target transform's position
 * in ManagerPostUpdate, and turns the beacon camera's GameObject on or off as the manager is
 * enabled or disabled.
 */
using UnityEngine;

namespace Albetia
{
	public class AlbetiaBeaconManager : AlbetiaAugmentationManager
	{
		public string				uuid;
		public Transform			targetPosition;
		public BeaconCamera			cam;

		public AlbetiaBeaconManager()
		{

		}

		/// <summary>
		/// A name that is already registered is ignored, so the first augmentation added under a
		/// name is kept.
		/// </summary>
		public void AddNewAugmentation(string name, string minorID, string majorID, GameObject aug)
		{
			if (Exists (name))
			{
				return;
			}

			AlbetiaBeaconAugmentation newAug = new AlbetiaBeaconAugmentation (name, minorID, majorID, aug);

			AddAugmentation (newAug);
		}

		public override void ManagerAwake ()
		{
		}

		public override void ManagerStart ()
		{
		}

		public override void ManagerPreUpdate ()
		{
		}

		public override void ManagerPostUpdate ()
		{
			foreach (AlbetiaBeaconAugmentation aug in Augmentations)
			{
				if (aug != null)
				{
					// targetPosition must be assigned before the post-update runs; every non-null
					// augmentation gets the same world position.
					aug.SetPosition (targetPosition.position);
				}
			}
		}

		public override void OnDisableManager ()
		{
			// cam must be assigned; this deactivates the camera's whole GameObject, not just the
			// component.
			cam.gameObject.SetActive (false);
		}

		public override void OnEnableManager ()
		{
			cam.gameObject.SetActive (true);
		}

		/// <summary>
		/// Linear scan using ordinal string equality on Name, skipping null entries.
		/// </summary>
		public bool Exists(string name)
		{
			foreach (AlbetiaBeaconAugmentation aug in Augmentations)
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
	}
}
