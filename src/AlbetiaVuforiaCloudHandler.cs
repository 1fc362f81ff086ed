/*
 * Connects Vuforia cloud recognition to the image target manager. Start registers this object with
 * the CloudRecoBehaviour on the same GameObject and gives the manager a back-reference, which the
 * manager uses to switch cloud recognition on and off. After Vuforia reports initialisation the
 * object tracker is cached, and each new search result carrying metadata is passed with that
 * tracker to the manager, which enables tracking for the matching augmentation. Errors are not
 * thrown but appended as readable messages to a list exposed through Debugs.
 */
using System.Collections.Generic;
using UnityEngine;
using Vuforia;

namespace Albetia
{
    public class AlbetiaVuforiaCloudHandler : MonoBehaviour, ICloudRecoEventHandler
    {
        private ObjectTracker imageTrackerRef;
        private CloudRecoBehaviour cloudRecoBehaviourRef;
        public AlbetiaImageTargetManager manager;
        /// <summary>
        /// Applied in Start rather than Awake, by disabling the manager once the handler link is
        /// set.
        /// </summary>
        public bool disabledOnAwake = false;

        /// <summary>
        /// Messages are only ever appended here, never removed.
        /// </summary>
        List<string> debugs = new List<string>();

        // Use this for initialization
        void Start()
        {
            CloudRecoBehaviour cloudBehave = GetComponent<CloudRecoBehaviour>();
            if (cloudBehave)
            {
				cloudBehave.RegisterEventHandler(this);
				debugs.Add("Notfy: ImageTarget Registered @ Start().");
            }
            else
            {
                debugs.Add("Error: Failed To Create ImageTarget @ Start().");
            }

            // EnableCloudAR and DisableCloudAR dereference this, so they rely on Start having
            // found a CloudRecoBehaviour.
            cloudRecoBehaviourRef = cloudBehave;
            // The manager field must be assigned before Start runs; setting the link before
            // DisableAR lets the manager's disable path reach this handler.
            manager.handler = this;

            if(disabledOnAwake)
            {
                manager.DisableAR();
            }
        }

        public void EnableCloudAR()
        {
            // Changes the flag only when cloud recognition is initialised and currently off;
            // before initialisation the call has no effect.
            if(cloudRecoBehaviourRef.CloudRecoInitialized == true && cloudRecoBehaviourRef.CloudRecoEnabled == false)
            {
                cloudRecoBehaviourRef.CloudRecoEnabled = true;
            }
        }

        public void DisableCloudAR()
        {
            if(cloudRecoBehaviourRef.CloudRecoInitialized == true && cloudRecoBehaviourRef.CloudRecoEnabled == true)
            {
                cloudRecoBehaviourRef.CloudRecoEnabled = false;
            }
        }

        #region ICloudRecoEventHandler_Implementation
        //--- IMPLEMENTATION --

        // Called when explicitly initialized (must be after CloudRecoBehaviour.Awake)
        public void OnInitialized()
        {
            // Until this runs imageTrackerRef is null, and both OnStateChanged and
            // OnNewSearchResult use it.
            imageTrackerRef = TrackerManager.Instance.GetTracker<ObjectTracker>();
        }

        // Called when there is an error during initialization
        public void OnInitError(TargetFinder.InitState initError)
        {
            // Init errors other than these two are ignored.
            switch (initError)
            {
                case TargetFinder.InitState.INIT_ERROR_SERVICE_NOT_AVAILABLE:
                    debugs.Add("Error: Augumentation Service Not Available. Try Again Later!");
                    break;

                case TargetFinder.InitState.INIT_ERROR_NO_NETWORK_CONNECTION:
                    debugs.Add("Error: No Network Connection. Augumentation Requires Internet Connection.");
                    break;
            }
        }

        // Called when there is an error during update
        public void OnUpdateError(TargetFinder.UpdateState updateError)
        {
            switch (updateError)
            {
                case TargetFinder.UpdateState.UPDATE_ERROR_REQUEST_TIMEOUT:
                    debugs.Add("Error: The Network Request Has Timed Out, Please Check Your Internet Connection And Try Again.");
                    break;
                case TargetFinder.UpdateState.UPDATE_ERROR_TIMESTAMP_OUT_OF_RANGE:
                    debugs.Add("Error: Please Update The Date And Time And Try Again.");
                    break;
                case TargetFinder.UpdateState.UPDATE_ERROR_UPDATE_SDK:
                    debugs.Add("Error: The Application Is Using An Unsupported Version Of Vuforia.");
                    break;
                // Bad frame quality is deliberately silent; states not listed are ignored.
                case TargetFinder.UpdateState.UPDATE_ERROR_BAD_FRAME_QUALITY:
                    break;
                case TargetFinder.UpdateState.UPDATE_ERROR_SERVICE_NOT_AVAILABLE:
                    debugs.Add("Error: The Service Is Unavailable, Please Try Again Later.");
                    break;
                case TargetFinder.UpdateState.UPDATE_ERROR_NO_NETWORK_CONNECTION:
                    debugs.Add("Error: Please Check Your Internet Connection And Try Again.");
                    break;
                case TargetFinder.UpdateState.UPDATE_ERROR_PROJECT_SUSPENDED:
                    debugs.Add("Error: The Cloud Recognition Service Has Been Suspended.");
                    break;
                case TargetFinder.UpdateState.UPDATE_ERROR_AUTHORIZATION_FAILED:
                    debugs.Add("Error: The Cloud Recognition Service Access Keys Are Incorrect Or Have Expired.");
                    break;
            }
        }

        // Called when the state of the Cloud Reco has changed (scanning / not scanning)
        public void OnStateChanged(bool scanning)
        {
            if (scanning)
            {
                // Each time scanning resumes, targets the finder was tracking are cleared.
                imageTrackerRef.TargetFinder.ClearTrackables(false);
            }
        }

        // Called whenever a new search result has been returned from Vuforias Cloud Database
        public void OnNewSearchResult(TargetFinder.TargetSearchResult targetSearchResult)
        {
            // Results with null metadata are dropped; the manager then matches on UniqueTargetId,
            // not on MetaData.
            if(targetSearchResult.MetaData == null)
            {
                debugs.Add("Warning: Recieved New Search With Null Meta Data, No Action Taken");
                return;
            }

            manager.EnableNewTracker(imageTrackerRef, targetSearchResult);
        }
        //-- END OF IMPLEMENTATION ---
        #endregion //ICloudRecoEventHandler_Implementation

        public List<string> Debugs
        {
            get
            {
                // Returns the live list, so callers see later messages and any change they make
                // affects this handler's list.
                return debugs;
            }
        }
    }
}
