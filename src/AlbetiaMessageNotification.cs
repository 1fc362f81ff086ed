using System.Collections.Generic;
using UnityEngine;

namespace Albetia
{
    /*
     * This is the internal class used to actually generate the message notifications, it's purposefully not generified
     * to be reusable in other areas of the engine since the main purpose of this class is to be able to redirect customized
     * information back to the user. Example of which may be network-specific information including HTTP error codes
     */
    public class AlbetiaMessageNotification : MonoBehaviour
    {
        public delegate void OnNotificationRecieved(NotificationType type, NotificationCategory category, string message);

        /// <summary>
        /// Holds one multicast delegate per notification type. Adding a callback to an existing
        /// type chains it onto the others.
        /// </summary>
        private Dictionary<NotificationType, OnNotificationRecieved> callbacks = new Dictionary<NotificationType, OnNotificationRecieved>();

        public enum NotificationCategory
        {
            CONNECTION,
            HTML,
            CLOUD,
            UNDEFINED
        }

        public enum NotificationType
        {
            GENERAL,
            WARNING,
            ERROR,
            SUCCESS,
            HIDE,
            FORCE_HIDE
        }

        public static AlbetiaMessageNotification Instance
        {
            get
            {
                return InstancePool.Get<AlbetiaMessageNotification>();
            }
        }

        /// <summary>
        /// Null callbacks are ignored. A subscriber that goes before this component takes its
        /// callbacks out with RemoveCallback.
        /// </summary>
        public void AddCallback(NotificationType type, OnNotificationRecieved callback)
        {
            if (callback == null)
            {
                return;
            }

            if (callbacks.ContainsKey(type))
            {
                callbacks[type] += callback;
            }
            else
            {
                callbacks.Add(type, callback);
            }
        }

        public void RemoveCallback(NotificationType type, OnNotificationRecieved callback)
        {
            if (callbacks.ContainsKey(type))
            {
                callbacks[type] -= callback;

                if (callbacks[type] == null)
                {
                    callbacks.Remove(type);
                }
            }
        }

        /// <summary>
        /// Does nothing for a type with no subscribers. Callbacks run synchronously, in the order
        /// they were added.
        /// </summary>
        public void SendNotification(NotificationType type, NotificationCategory category = NotificationCategory.UNDEFINED, string message = null)
        {
            if (!callbacks.ContainsKey(type))
            {
                return;
            }

            callbacks[type].Invoke(type, category, message);
        }
    }
}
