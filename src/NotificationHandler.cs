/*
 * Implements the local handler on top of the SimpleAndroidNotifications library. Notification data
 * becomes NotificationParams sent through SendCustom. Cancels and launch checks go straight to the
 * library's NotificationManager, and the current time comes from UnixTime. PushNotificationHandler
 * has the same singleton shape and clock, but its send and cancel methods do nothing and it never
 * reports a launch.
 */
using Assets.SimpleAndroidNotifications;
using Assets.SimpleAndroidNotifications.Data;
using Assets.SimpleAndroidNotifications.Enums;
using System;
using UnityEngine;
using NotificationEnx;

public class LocalNotificationHandler : ILocalNotificationHandler {
    private LocalNotificationHandler() { }
    private static LocalNotificationHandler _instance = null;
    /// <summary>
    /// Created on first access and reused afterwards.
    /// </summary>
    public static LocalNotificationHandler instance {

        get {
            if(_instance == null)
            {
                _instance = new LocalNotificationHandler();
            }
            return _instance;
        }
    }

    public uint MinSendingDelay { get { return 1; } } //in seconds

    public void SendNotification(int id, LocalNotificationData notificationData) {
        // Null data is ignored without logging.
        if(notificationData == null)
            return;
		NotificationIcon SmallIcon;
		try{
			// The icon name is matched case-insensitively against NotificationIcon names; a null
			// or unknown name makes Enum.Parse throw, and the icon falls back to Custom1 with the
			// exception message logged.
			SmallIcon = (NotificationIcon)Enum.Parse( typeof( NotificationIcon), notificationData.IconSmallName, true );
		}catch(Exception e){
			SmallIcon = NotificationIcon.Custom1;
			Debug.LogWarning(e.Message);
		}
        // The message doubles as the ticker text, and the large icon is always the fixed app_icon
        // name rather than IconBigName; delivery uses inexact timing.
        NotificationParams LocalNotificationData = new NotificationParams {
            Id                  = id,
            Delay               = TimeSpan.FromMilliseconds(notificationData.Delay_ms),
            Title               = notificationData.Title,
            Message             = notificationData.Message,
            Ticker              = notificationData.Message,
            Sound               = notificationData.Sound,
            Vibrate             = notificationData.Vibrate,
            Light               = notificationData.Lights,
            SmallIcon           = SmallIcon,
            SmallIconColor      = notificationData.BgColor,
            LargeIcon           = "app_icon",
            ExecuteMode         = NotificationExecuteMode.Inexact,
            CustomLayout        = true
        };
		Debug.Log("Notification. " + notificationData.Message);
        Assets.SimpleAndroidNotifications.NotificationManager.SendCustom(LocalNotificationData);
    }

    public void CancelNotification(int id) {
        Assets.SimpleAndroidNotifications.NotificationManager.Cancel(id);
    }

    public void CancelAllNotifications() {
        Assets.SimpleAndroidNotifications.NotificationManager.CancelAll();
    }

    public bool GetNotificationCallbackInfo(out int id) {
        id = default(int);
        NotificationCallback data = Assets.SimpleAndroidNotifications.NotificationManager.GetNotificationCallback();
        // The library's default value means the app was not opened from a notification, and id
        // then stays 0.
        if(data == default(NotificationCallback)){
            return false;
        }

        id = data.Id;
        return true;
    }

    public uint GetNowUnixTime() {
        // Cast to uint to match the due times NotificationManager computes from this value.
        return (uint)UnixTime.instance.GetNowTime();
    }
}

public class PushNotificationHandler : IPushNotificationHandler {
    private PushNotificationHandler() { }
    private static PushNotificationHandler _instance = null;
    public static PushNotificationHandler instance {

        get {
            if(_instance == null)
            {
                _instance = new PushNotificationHandler();
            }
            return _instance;
        }
    }
    public uint MinSendingDelay { get { return 1; } } //in seconds

    public void SendNotification(int id, PushNotificationData notificationData) {
        if(notificationData == null)
            return;
    }

    public void CancelNotification(int id) {
    }

    public void CancelAllNotifications() {
    }

    public bool GetNotificationCallbackInfo(out int id) {
        id = default(int);
        return false;
    }

    public uint GetNowUnixTime() {
        return (uint)UnixTime.instance.GetNowTime();
    }
}
