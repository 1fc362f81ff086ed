using UnityEngine;
using UnityEngine.UI;
using UnityEngine.StandIn;
using Xunit;

namespace Albetia.Tests
{
	public class NotificationTests : StandInTest
	{
		[Fact]
		public void ErrorShowsPanelWithRetryAndHideOfSameCategoryHidesIt()
		{
			GameObject panel = new GameObject("Notification");
			GameObject content = new GameObject("Content");
			content.transform.SetParent(panel.transform);
			GameObject retry = new GameObject("Retry");
			retry.transform.SetParent(content.transform);

			AlbetiaGenericNotificationListener listener = panel.AddComponent<AlbetiaGenericNotificationListener>();
			listener.parent = content;
			listener.messageType = content.AddComponent<Text>();
			listener.message = new GameObject("Message").AddComponent<Text>();
			listener.retry = retry.AddComponent<Button>();
			content.SetActive(false);

			AlbetiaMessageNotification.Instance.SendNotification(AlbetiaMessageNotification.NotificationType.ERROR, AlbetiaMessageNotification.NotificationCategory.CONNECTION, "No connection");
			Engine.RunFrames(1);

			Assert.True(content.activeSelf);
			Assert.Equal("No connection", listener.message.text);
			Assert.Equal("Error - Connection", listener.messageType.text);
			Assert.True(retry.activeSelf);

			AlbetiaMessageNotification.Instance.SendNotification(AlbetiaMessageNotification.NotificationType.HIDE, AlbetiaMessageNotification.NotificationCategory.CONNECTION, null);
			Engine.RunFrames(1);

			Assert.False(content.activeSelf);

			// An error of another category, once shown, is hidden by its own HIDE.
			AlbetiaMessageNotification.Instance.SendNotification(AlbetiaMessageNotification.NotificationType.ERROR, AlbetiaMessageNotification.NotificationCategory.HTML, "Page failed");
			Assert.True(content.activeSelf);
			AlbetiaMessageNotification.Instance.SendNotification(AlbetiaMessageNotification.NotificationType.HIDE, AlbetiaMessageNotification.NotificationCategory.HTML, null);
			Assert.False(content.activeSelf);

			// A destroyed panel is no longer called.
			UnityEngine.Object.Destroy(panel);
			Engine.RunFrames(1);
			AlbetiaMessageNotification.Instance.SendNotification(AlbetiaMessageNotification.NotificationType.ERROR, AlbetiaMessageNotification.NotificationCategory.CLOUD, "Later");
			Assert.Equal("Page failed", listener.message.text);
		}
	}
}
