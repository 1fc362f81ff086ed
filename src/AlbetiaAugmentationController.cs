using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Vuforia;

namespace Albetia
{
	[System.Serializable]
	public class AugmentationInfo
	{
		public enum AugmentationType {
			Geolocation,
			ImageTarget,
			Beacon,
			Undefined
		};

		private AugmentationType augType;
		private GameObject augObject;
		private string augName;

		public AugmentationInfo(AugmentationType type, GameObject obj, string name)
		{
			augType = type;
			augObject = obj;
			augName = name;

			// An empty or null name becomes "NO NAME", so Name is never null.
			if(string.IsNullOrEmpty(augName))
			{
				augName = "NO NAME";
			}
		}

		public AugmentationType ObjectType
		{
			get
			{
				return augType;
			}
		}

		/// <summary>
		/// Despite its name, this returns the augmentation's name, not its type.
		/// </summary>
		public string ObjectTypeString
		{
			get
			{
				return augName.ToString();
			}
		}

		public GameObject Augmentation
		{
			get
			{
				return augObject;
			}
		}

		public string Name
		{
			get
			{
				return augName;
			}
		}
	}

    // Allows you to enable and disable augmentation types
    // It is important to note that only ONE augmentation type can
    // be used at a time
    public partial class AlbetiaAugmentationController : MonoBehaviour
    {
        public CameraDevice.FocusMode cameraFocusMode;

        public bool singleAugmentationOnly = true;

        public AlbetiaImageTargetManager cloudAugmentation;
        public AlbetiaGeolocationManager geolocationAugmentation;
        public AlbetiaBeaconManager beaconAugmentation;

		private bool flashMode = false;

		private static AlbetiaAugmentationController _INSTANCE;

        /// <summary>
        /// The setup lambda runs when InstancePool creates the instance. It finds the managers,
        /// sets continuous autofocus, and subscribes the input and web-page commands. Any of the
        /// managers may be null.
        /// </summary>
        public static AlbetiaAugmentationController Instance
        {
            get
            {
				return InstancePool.Get<AlbetiaAugmentationController>((AlbetiaAugmentationController obj) => {
                    // setup the augmentation references for this script
                    // can be null if they aren't used
                    obj.cloudAugmentation = FindObjectOfType<AlbetiaImageTargetManager>();
                    obj.geolocationAugmentation = FindObjectOfType<AlbetiaGeolocationManager>();
                    obj.beaconAugmentation = FindObjectOfType<AlbetiaBeaconManager>();
                    obj.cameraFocusMode = CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO;

					// Every touch or mouse input resets the focus mode.
					AlbetiaInputManager.Instance.onMouseInputEvent += delegate(Vector2 touch)
					{
						obj.ResetFocusMode();
					};

					// A web-page command to disable cloud recognition stops recognition first and
					// then the camera. The enable command runs in the reverse order.
					UnityJSComm.Instance.AddSchemeCallback(UnityJSComm.Schemes.OnDisableCloudAugmentation, delegate(AlbetiaJSON dat)
					{
						Instance.DisableCloudRecognition();
						Instance.DisableARCamera();
					});

					UnityJSComm.Instance.AddSchemeCallback(UnityJSComm.Schemes.OnEnableCloudAugmentation, delegate(AlbetiaJSON dat)
					{
						Instance.EnableARCamera();
						Instance.EnableCloudRecognition();
					});

                    // general disabling of AR camera
					UnityJSComm.Instance.AddSchemeCallback(UnityJSComm.Schemes.OnDisableAugmentation, delegate(AlbetiaJSON dat)
					{
						Instance.DisableAllRecognition();
						Instance.DisableARCamera();
					});

					// toggles camera flash if using Image Recognition
					UnityJSComm.Instance.AddSchemeCallback(UnityJSComm.Schemes.OnToggleCameraFlash, delegate(AlbetiaJSON dat)
					{
						Instance.ToggleCameraFlash();
					});
                });
            }
        }

		// this is used to add new tracker instances to the manager
		private Dictionary<TrackableBehaviour, List<ITrackableEventHandler>> trackables = new Dictionary<TrackableBehaviour, List<ITrackableEventHandler>>();

		/// <summary>
		/// Registers a handler on a trackable and remembers the pair so it can be unregistered and
		/// re-registered when the camera toggles. A handler added to a key already present joins
		/// that key's list and is registered as well.
		/// </summary>
		public void AddTracker(TrackableBehaviour trackerInstance, ITrackableEventHandler handler)
		{
			if(trackerInstance == null || handler == null)
			{
				return;
			}

			if(trackables.ContainsKey(trackerInstance))
			{
				trackables[trackerInstance].Add(handler);
				trackerInstance.RegisterTrackableEventHandler(handler);
				return;
			}

			List<ITrackableEventHandler> newList = new List<ITrackableEventHandler>();
			newList.Add(handler);

			trackables.Add(trackerInstance, newList);

			trackerInstance.RegisterTrackableEventHandler(handler);
		}

		/// <summary>
		/// Unregisters every stored handler but keeps the map, so ReconnectTrackers can restore
		/// them all. Destroyed keys compare equal to null and are skipped.
		/// </summary>
		private void DisconnectTrackers()
		{
			foreach(KeyValuePair<TrackableBehaviour, List<ITrackableEventHandler>> pair in trackables)
			{
				if (pair.Key == null)
				{
					continue;
				}

				List<ITrackableEventHandler> handlers = pair.Value;

				foreach(ITrackableEventHandler handler in handlers)
				{
					if(handler == null)
					{
						continue;
					}

					pair.Key.UnregisterTrackableEventHandler(handler);
				}
			}
		}

		private void ReconnectTrackers()
		{
			foreach(KeyValuePair<TrackableBehaviour, List<ITrackableEventHandler>> pair in trackables)
			{
				if (pair.Key == null)
				{
					continue;
				}

				List<ITrackableEventHandler> handlers = pair.Value;

				foreach(ITrackableEventHandler handler in handlers)
				{
					if(handler == null)
					{
						continue;
					}

					pair.Key.RegisterTrackableEventHandler(handler);
				}
			}
		}

        // Use this for initialization
        void Start()
        {
            runtime.Setup(this);
        }

		// run a check for all references to AlbetiaAugmentation classes
        public bool RefEmptyCheck()
        {
			return (cloudAugmentation == null && geolocationAugmentation == null && beaconAugmentation == null);
        }

		[SerializeField]
        [HideInInspector]
        AlbetiaAugmentationRuntime runtime = new AlbetiaAugmentationRuntime();

        public AlbetiaAugmentationRuntime Runtime
        {
            get
            {
                return runtime;
            }
        }

        // HELPER: Should be used to disable Vuforia Camera
        public void DisableARCamera()
        {
			if (camRunning == true) 
			{
				DisableCameraFlash();

				DisconnectTrackers();

				camRunning = false;

				Debug.Log ("AlbetiaAugmentationController:DisableARCamera()");
			}
        }

        // HELPER: Should be used to enable Vuforia Camera
		private bool camRunning = true;
        /// <summary>
        /// Focus mode is reset on every call, even when the camera is already marked as running.
        /// </summary>
        public void EnableARCamera()
        {
			ResetFocusMode();

			if (camRunning == false) 
			{
				ReconnectTrackers();

				camRunning = true;

				Debug.Log ("AlbetiaAugmentationController:EnableARCamera()");
			}
        }

		/// <summary>
		/// A full stop, deinit, init and start cycle of the Vuforia camera on the default
		/// direction.
		/// </summary>
		public void RestartCamera()
		{
			Debug.LogError("CAMERA RESTART");
			CameraDevice.Instance.Stop();
			CameraDevice.Instance.Deinit();
			CameraDevice.Instance.Init(CameraDevice.CameraDirection.CAMERA_DEFAULT);
			CameraDevice.Instance.Start();
		}


		// this has some problems on iOS but it seems to be whats better compared to other options
		private IEnumerator CheckCamera()
		{
			while(HasVideoTexture() == false)
			{
				yield return null;
			}

			if (CheckCameraStatus (VuforiaRenderer.Instance.VideoBackgroundTexture, 4) == false) 
			{
				RestartCamera ();
			}

			yield return null;
		}

		/// <summary>
		/// Gets the video texture.
		/// </summary>
		/// <returns>The video texture.</returns>
		public Texture2D GetVideoTexture()
		{
			if (HasVideoTexture () == false) 
			{
				return new Texture2D (1, 1);
			} 
			else 
			{
				return VuforiaRenderer.Instance.VideoBackgroundTexture;
			}
		}

		/// <summary>
		/// Determines whether this instance has video texture.
		/// </summary>
		/// <returns><c>true</c> if this instance has video texture; otherwise, <c>false</c>.</returns>
		public bool HasVideoTexture()
		{
			Texture2D frames = VuforiaRenderer.Instance.VideoBackgroundTexture;
			return (frames != null && frames.width != 0 && frames.height != 0);
		}

		/// Checks for issue in the camera stream where it blinks grey on iOS.
		private bool CheckCameraStatus(Texture2D frames, int tries)
		{
			if (frames == null) 
			{
				return false;
			}

			if (frames.width == 0 && frames.height == 0) 
			{
				return false;
			}

			int valid = 0;
			for (int i = 0; i < tries; ++i) 
			{
				// Random.Range on floats can return the upper bound, so the index may equal the
				// width or height.
				int randomWidth = (int)Random.Range (0.0f, frames.width);
				int randomHeight = (int)Random.Range (0.0f, frames.height);

				Color pixel = frames.GetPixel (randomWidth, randomHeight);

				if (pixel.r >= 0.999f && pixel.g >= 0.999f && pixel.b >= 0.999f) 
				{
					valid++;
				}
			}

			if (valid == tries) 
			{
				return false;
			}

			return true;
		}

        // HELPER: enable camera flash if available
        public void EnableCameraFlash()
        {
			if (flashMode == false) 
			{
				Vuforia.CameraDevice.Instance.SetFlashTorchMode (true);
				flashMode = true;
			}
        }

        // HELPER: disable camera flash if available
        public void DisableCameraFlash()
        {
			if (flashMode == true) 
			{
				Vuforia.CameraDevice.Instance.SetFlashTorchMode (false);
				flashMode = false;
			}
        }

		/// <summary>
		/// flashMode records the last requested state, not the actual torch state, so both branches
		/// rely on the flag.
		/// </summary>
		public void ToggleCameraFlash()
		{
			if(flashMode == false)
			{
				EnableCameraFlash ();
				return;
			}

			if(flashMode == true)
			{
				DisableCameraFlash ();
				return;
			}
		}

        // main class for geolocation points of interest
        public void EnableGeolocationPOI()
        {
            // we dont have a geolocation manager. Don't do anything
            if (geolocationAugmentation == null)
            {
                return;
            }

            // enable the AR camera - required for Geolocation POI support
            geolocationAugmentation.EnablePOI();

            // enable AR camera as we have apt GUI which requires camera possibly
            EnableARCamera();
        }

        // Disable All Recognition
        public void DisableAllRecognition()
        {
            DisableCloudRecognition();
            DisableGeolocationRecognition();
            DisableBeaconRecognition();
            DisableARCamera();
        }

        // Cloud Recognition Section
        #region cloudRecoSection
        public void EnableCloudRecognition()
        {
            // we dont have a cloud manager. Don't do anything
            if (cloudAugmentation == null)
            {
                return;
            }

            // When singleAugmentationOnly is set, the other modes are switched off first. Their
            // Disable calls also disable the camera, so it is enabled again afterwards.
            if(singleAugmentationOnly)
            {
                DisableGeolocationRecognition();
                DisableBeaconRecognition();
            }

            EnableARCamera();

            // enable AR camera - required for cloud support
            cloudAugmentation.EnableAR();
        }

        /// <summary>
        /// Disabling any one mode always also disables the AR camera, even when another mode is
        /// still running.
        /// </summary>
        public void DisableCloudRecognition()
        {
            if(cloudAugmentation != null)
            {
                cloudAugmentation.DisableAR();
                DisableARCamera();
            }
        }
        #endregion //cloudRecoSection

        //GeolocationSection
        #region GeolocationSection
        public void EnableGeolocationRecognition()
        {
            // we dont have a geolocation manager. Don't do anything
            if (geolocationAugmentation == null)
            {
                return;
            }

            if (singleAugmentationOnly)
            {
                DisableCloudRecognition();
                DisableBeaconRecognition();
            }

            geolocationAugmentation.EnableAR();

            EnableARCamera();
        }

        public void DisableGeolocationRecognition()
        {
            if (geolocationAugmentation != null)
            {
                geolocationAugmentation.DisableAR();
                geolocationAugmentation.DisablePOI();
                DisableARCamera();
            }
        }
        #endregion //GeolocationSection

        // iBeacon Section
        #region iBeaconSection
        public void EnableBeaconRecognition()
        {
            // we dont have a iBeacon manager. Don't do anything
            if (beaconAugmentation == null)
            {
                return;
            }

            if (singleAugmentationOnly)
            {
                DisableCloudRecognition();
                DisableGeolocationRecognition();
            }

            beaconAugmentation.EnableAR();

            EnableARCamera();
        }

        public void DisableBeaconRecognition()
        {
            if (beaconAugmentation != null)
            {
                beaconAugmentation.DisableAR();
                DisableARCamera();
            }
        }
        #endregion //iBeaconSection
		public bool IsAugmenting()
		{
			if (cloudAugmentation != null && cloudAugmentation.IsAugmenting)
			{
				return true;
			}

			if (geolocationAugmentation != null && geolocationAugmentation.IsAugmenting)
			{
				return true;
			}

			if (beaconAugmentation != null && beaconAugmentation.IsAugmenting)
			{
				return true;
			}

			return false;
		}

        /// <summary>
        /// Builds a new snapshot list on every read. Types are labelled by the manager they came
        /// from.
        /// </summary>
        public List<AugmentationInfo> ActiveAugmentations
        {
            get
            {
                List<AugmentationInfo> info = new List<AugmentationInfo>();

                if (cloudAugmentation != null)
                {
                    List<AlbetiaAugmentation> active = cloudAugmentation.ActiveAugmentations;

                    foreach (AlbetiaAugmentation aug in active)
                    {
                        AugmentationInfo augInfo = new AugmentationInfo(AugmentationInfo.AugmentationType.ImageTarget, aug.Augmentation, aug.Name);
                        info.Add(augInfo);
                    }
                }

                if (geolocationAugmentation != null)
                {
                    List<AlbetiaAugmentation> active = geolocationAugmentation.ActiveAugmentations;

                    foreach (AlbetiaAugmentation aug in active)
                    {
                        AugmentationInfo augInfo = new AugmentationInfo(AugmentationInfo.AugmentationType.Geolocation, aug.Augmentation, aug.Name);
                        info.Add(augInfo);
                    }
                }

                if (beaconAugmentation != null)
                {
                    List<AlbetiaAugmentation> active = beaconAugmentation.ActiveAugmentations;

                    foreach (AlbetiaAugmentation aug in active)
                    {
                        AugmentationInfo augInfo = new AugmentationInfo(AugmentationInfo.AugmentationType.Beacon, aug.Augmentation, aug.Name);
                        info.Add(augInfo);
                    }
                }

                return info;
            }
        }
    }
}
