// Stand-in for Simple Android Notifications (Assets.SimpleAndroidNotifications): scheduled notifications are kept in a list and logged; none is shown, so the app is never opened from one.
using System;
using System.Collections.Generic;
using Assets.SimpleAndroidNotifications.Data;

namespace Assets.SimpleAndroidNotifications
{
    public static class NotificationManager
    {
        /// <summary>Stand-in only: notifications scheduled and not cancelled, in the order they were sent.</summary>
        public static readonly List<NotificationParams> Scheduled = new List<NotificationParams>();

        public static void SendCustom(NotificationParams notificationParams)
        {
            lock (Scheduled)
                Scheduled.Add(notificationParams);
            UnityEngine.Debug.Log("[Notifications] scheduled #" + notificationParams.Id + " in " + notificationParams.Delay + ": " +
                notificationParams.Title + " / " + notificationParams.Message);
        }

        public static void Cancel(int id)
        {
            lock (Scheduled)
                Scheduled.RemoveAll(n => n.Id == id);
            UnityEngine.Debug.Log("[Notifications] cancelled #" + id);
        }

        public static void CancelAll()
        {
            lock (Scheduled)
                Scheduled.Clear();
            UnityEngine.Debug.Log("[Notifications] cancelled all");
        }

        /// <summary>The app was not opened from a notification.</summary>
        public static NotificationCallback GetNotificationCallback()
        {
            return null;
        }
    }
}

namespace Assets.SimpleAndroidNotifications.Data
{
    using Assets.SimpleAndroidNotifications.Enums;
    using UnityEngine;

    public class NotificationParams
    {
        public int Id;
        public TimeSpan Delay;
        public string Title;
        public string Message;
        public string Ticker;
        public bool Sound;
        public bool Vibrate;
        public bool Light;
        public NotificationIcon SmallIcon;
        public Color32 SmallIconColor;
        public string LargeIcon;
        public NotificationExecuteMode ExecuteMode;
        public bool CustomLayout;
    }

    public class NotificationCallback
    {
        public int Id;
    }
}

namespace Assets.SimpleAndroidNotifications.Enums
{
    public enum NotificationIcon
    {
        Custom1,
    }

    public enum NotificationExecuteMode
    {
        Inexact,
    }
}
