/*
 * In Awake, finds a VuforiaAbstractBehaviour in the scene and registers for its initialization
 * result. Any result other than INIT_SUCCESS is sent as an error notification in the CLOUD
 * category, with the error code attached.
 */
using UnityEngine;
using Vuforia;

namespace Albetia
{
    public class AlbetiaVuforiaErrorHandler : MonoBehaviour
    {
        private void Awake()
        {
            VuforiaAbstractBehaviour vuf = GameObject.FindObjectOfType(typeof(VuforiaAbstractBehaviour)) as VuforiaAbstractBehaviour;
            // If the scene has no such behaviour, no callback is registered and init failures are
            // not reported.
            if (vuf != null)
            {
                vuf.RegisterVuforiaInitErrorCallback(OnVuforiaError);
            }
        }

        private void OnVuforiaError(VuforiaUnity.InitError initError)
        {
            if (initError != VuforiaUnity.InitError.INIT_SUCCESS)
            {
                AlbetiaMessageNotification.Instance.SendNotification(
                    AlbetiaMessageNotification.NotificationType.ERROR,
                    AlbetiaMessageNotification.NotificationCategory.CLOUD,
                    "Failed to initialize Albetia Cloud. This may be due a poor connection or other network issues. Error Code: " + initError
                    );
            }
        }
    }
}
