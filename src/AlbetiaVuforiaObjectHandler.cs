/*
 * Ties a Vuforia trackable's tracking state to the visibility of a TriggerHeader child, gated by
 * an alive flag that is driven by messages. Start registers enable and disable callbacks for four
 * UnityJSComm schemes and registers the trackable with AlbetiaAugmentationController. The child's
 * Parent object is shown only when tracking and alive are both true. Each time the state is set,
 * childScale and childRotation are reapplied.
 */
using UnityEngine;
using Vuforia;

namespace Albetia
{
    public class AlbetiaVuforiaObjectHandler : MonoBehaviour,
                                        ITrackableEventHandler
    {
        #region PRIVATE_MEMBERS

        private TrackableBehaviour mTrackableBehaviour;

        #endregion // PRIVATE_MEMBERS
        /// <summary>
        /// Updated on every status change even while not alive, so EnablePolling can show the child
        /// at once if the target is already in view.
        /// </summary>
        public bool isTracking = false;
        /// <summary>
        /// Starts false, so nothing is shown until an enable scheme message arrives.
        /// </summary>
        private bool isAlive = false;

        public Vector3 childScale = Vector3.one;
        public Vector3 childRotation = Vector3.zero;

        #region MONOBEHAVIOUR_METHODS

        void Start()
        {
            mTrackableBehaviour = GetComponent<TrackableBehaviour>();
            UnityJSComm.Instance.AddSchemeCallback(UnityJSComm.Schemes.OnEnableCloudAugmentation, EnablePolling);
            UnityJSComm.Instance.AddSchemeCallback(UnityJSComm.Schemes.OnEnableAugmentation, EnablePolling);
            UnityJSComm.Instance.AddSchemeCallback(UnityJSComm.Schemes.OnDisableAugmentation, DisablePolling);
            UnityJSComm.Instance.AddSchemeCallback(UnityJSComm.Schemes.OnDisableCloudAugmentation, DisablePolling);
            AlbetiaAugmentationController.Instance.AddTracker(mTrackableBehaviour, this);
        }

        private void EnablePolling(AlbetiaJSON msg)
        {
            isAlive = true;
            if (isTracking == true)
            {
                SetTriggerState(true);
            }
        }

        private void DisablePolling(AlbetiaJSON msg)
        {
            // Disabling hides the child whatever the tracking state is.
            isAlive = false;
            SetTriggerState(false);
        }

        #endregion // MONOBEHAVIOUR_METHODS


        #region PUBLIC_METHODS

        /// <summary>
        /// Implementation of the ITrackableEventHandler function called when the
        /// tracking state changes.
        /// </summary>
        public void OnTrackableStateChanged(
                                        TrackableBehaviour.Status previousStatus,
                                        TrackableBehaviour.Status newStatus)
        {
            // Detected, tracked and extended-tracked count as found; any other status, such as
            // NOT_FOUND, counts as lost.
            if (newStatus == TrackableBehaviour.Status.DETECTED ||
                newStatus == TrackableBehaviour.Status.TRACKED ||
                newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
            {
                OnTrackingFound();
            }
            else
            {
                OnTrackingLost();
            }
        }

        public void SetChild(TriggerHeader child)
        {
            if (child == null)
            {
                return;
            }

            // The child is parented under this object and its Parent hidden, so it stays invisible
            // until SetTriggerState shows it.
            child.gameObject.transform.SetParent(gameObject.transform);
            child.Parent.SetActive(false);
        }
        #endregion // PUBLIC_METHODS



        #region PRIVATE_METHODS


        private void OnTrackingFound()
        {
            isTracking = true;
            if (isAlive == false)
            {
                return;
            }
            SetTriggerState(true);
        }


        private void OnTrackingLost()
        {
            isTracking = false;
            if (isAlive == false)
            {
                return;
            }
            SetTriggerState(false);
        }

        private void SetTriggerState(bool state)
        {
            // Takes the first TriggerHeader on this object or its active descendants; if none is
            // found, nothing changes.
            TriggerHeader childTrigger = gameObject.GetComponentInChildren<TriggerHeader>();
            if (childTrigger != null)
            {
                childTrigger.Parent.SetActive(state);
                childTrigger.Parent.transform.localScale = childScale;
                // The Euler angles are in degrees, so a childRotation of (0, 90, 0) turns the
                // child a quarter turn about its local Y axis.
                childTrigger.Parent.transform.localRotation = Quaternion.Euler(childRotation);
            }
        }


        #endregion // PRIVATE_METHODS
    }
}
