/*
 * Schedules Android local notifications. CreateNotification builds one from the title, text and
 * fire time and sends it under the caller's id, on the channel named by the enum value's text.
 * ClearNotifications cancels every notification.
 */
using System;
using Unity.Notifications.Android;

namespace Briralix.Ixvatec
{
    public static class LocalPushesManager
    {
        public static void CreateNotification(int id, DateTime time, string title, string text, GameEnums.NotificationType type)
        {
            var notification = new AndroidNotification
            {
                Title = title,
                Text = text,
                FireTime = time
            };
            AndroidNotificationCenter.SendNotificationWithExplicitID(notification, type.ToString(), id);
        }

        public static void ClearNotifications()
        {
            AndroidNotificationCenter.CancelAllNotifications();
        }
    }
}
