using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

namespace Albetia
{
    /// <summary>
    /// Shows or hides the notification panel in response to ERROR, HIDE and FORCE_HIDE
    /// notifications, keeping a history of categories seen per type so a HIDE cannot clear a
    /// different error category still on screen.
    /// </summary>
    public class AlbetiaGenericNotificationListener : MonoBehaviour
    {
        public Text messageType;
        public Text message;
        public Button retry;

        public GameObject parent;

        /// <summary>
        /// Records previously triggered notification categories for each notification type
        /// </summary>
        private Dictionary<AlbetiaMessageNotification.NotificationType, List<AlbetiaMessageNotification.NotificationCategory>> previous = new Dictionary<AlbetiaMessageNotification.NotificationType, List<AlbetiaMessageNotification.NotificationCategory>>();

        private AlbetiaMessageNotification notifier;

        private void Awake()
        {
            // Registering in Awake rather than Start means notifications raised by other objects'
            // Start methods are already caught.
            notifier = AlbetiaMessageNotification.Instance;
            AlbetiaMessageNotification.Instance.AddCallback(AlbetiaMessageNotification.NotificationType.ERROR, new AlbetiaMessageNotification.OnNotificationRecieved(OnNotification));
            AlbetiaMessageNotification.Instance.AddCallback(AlbetiaMessageNotification.NotificationType.FORCE_HIDE, new AlbetiaMessageNotification.OnNotificationRecieved(OnNotification));
            AlbetiaMessageNotification.Instance.AddCallback(AlbetiaMessageNotification.NotificationType.HIDE, new AlbetiaMessageNotification.OnNotificationRecieved(OnNotification));
        }

        private void OnDestroy()
        {
            // The notifier may outlive this panel, so the callbacks added in Awake go with it.
            if (notifier != null)
            {
                notifier.RemoveCallback(AlbetiaMessageNotification.NotificationType.ERROR, new AlbetiaMessageNotification.OnNotificationRecieved(OnNotification));
                notifier.RemoveCallback(AlbetiaMessageNotification.NotificationType.FORCE_HIDE, new AlbetiaMessageNotification.OnNotificationRecieved(OnNotification));
                notifier.RemoveCallback(AlbetiaMessageNotification.NotificationType.HIDE, new AlbetiaMessageNotification.OnNotificationRecieved(OnNotification));
            }
        }

        /// <summary>
        /// This event is triggered when a notification has been recieved
        /// </summary>
        /// <param name="type"></param>
        /// <param name="category"></param>
        /// <param name="message"></param>
        private void OnNotification(AlbetiaMessageNotification.NotificationType type, AlbetiaMessageNotification.NotificationCategory category, string message)
        {
            // FORCE_HIDE skips the history and the priority check, so it hides the panel even
            // while errors are recorded, and it is never stored.
            if (type == AlbetiaMessageNotification.NotificationType.FORCE_HIDE)
            {
                HideNotification();
                return;
            }
            else
            {
                // Each category is recorded once per type; a HIDE takes its category out of the
                // errors below.
                if (previous.ContainsKey(type))
                {
                    if (!previous[type].Contains(category))
                    {
                        previous[type].Add(category);
                    }
                }
                else
                {
                    previous.Add(type, new List<AlbetiaMessageNotification.NotificationCategory>());
                    previous[type].Add(category);
                }
            }

            // if its a hide notification, check to see if we have an error or warning category here (it takes priority over us hiding the notification)
            if (type == AlbetiaMessageNotification.NotificationType.HIDE && previous.ContainsKey(AlbetiaMessageNotification.NotificationType.ERROR))
            {
                previous[AlbetiaMessageNotification.NotificationType.ERROR].Remove(category);

                foreach (var item in previous[AlbetiaMessageNotification.NotificationType.ERROR])
                {
                    // no hiding here just return
                    if (item != category)
                    {
                        return;
                    }
                }

                HideNotification();
                return;
            }
            else if (type == AlbetiaMessageNotification.NotificationType.HIDE)
            {
                HideNotification();
            }
            else
            {
                ShowNotification();

                // we use this to display different text based on the type
                string text = type.ToString() + " - " + category.ToString();

                // now display the text using culture correct format
                messageType.text = Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(text.ToLower());

                this.message.text = message;
            }

            // The retry button is shown only for the ERROR type, and this also runs after a
            // plain HIDE, so a hidden panel can still switch its button.
            if (retry != null)
            {
                if (type == AlbetiaMessageNotification.NotificationType.ERROR)
                {
                    retry.gameObject.SetActive(true);
                }
                else
                {
                    retry.gameObject.SetActive(false);
                }
            }
        }

        public void HideNotification()
        {
            if (parent == null)
                return;

            if (parent.activeInHierarchy == true)
            {
                parent.SetActive(false);
            }
        }

        private void ShowNotification()
        {
            if (parent == null)
                return;

            if (parent.activeInHierarchy == false)
            {
                parent.SetActive(true);
            }
        }
    }
}
