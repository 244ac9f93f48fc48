// Stand-in for Unity Mobile Notifications (Unity.Notifications.Android): scheduled local notifications are kept and recorded.
using System;
using System.Collections.Generic;
using Stubs;

namespace Unity.Notifications.Android
{
    public struct AndroidNotification
    {
        public string Title;
        public string Text;
        public DateTime FireTime;
    }

    public static class AndroidNotificationCenter
    {
        private static readonly Dictionary<int, AndroidNotification> _scheduled = new Dictionary<int, AndroidNotification>();

        static AndroidNotificationCenter()
        {
            UnityEngine.Engine.OnReset += () => _scheduled.Clear();
        }

        public static void SendNotificationWithExplicitID(AndroidNotification notification, string channelId, int id)
        {
            // The notification is kept and recorded but never delivered at FireTime, unlike the
            // package, which posts it on the device.
            _scheduled[id] = notification;
            StubLog.Record("Notifications", "scheduled " + id + " on " + channelId + " at " + notification.FireTime.ToString("u") + ": " + notification.Title + " / " + notification.Text);
        }

        public static void CancelAllNotifications()
        {
            StubLog.Record("Notifications", "cancelled all (" + _scheduled.Count + ")");
            _scheduled.Clear();
        }
    }
}
