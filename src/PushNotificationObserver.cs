using System;
using NotificationEnx;
using UnityEngine;

/// <summary>
/// Placeholder push observer: both hooks are empty and its events are never raised.
/// </summary>
public class PushNotificationObserver :IPushNotificationObserver {
    static PushNotificationObserver _instance = null;

    PushNotificationObserver() {
    }

    /// <summary>
    /// Lazy singleton, same pattern as the local observer.
    /// </summary>
    public static PushNotificationObserver instance { get { if (_instance == null) _instance = new PushNotificationObserver(); return _instance; } }

    public event Action<int, PushNotificationData> OnAddOrUpdateNotification;
    public event Action<int> OnRemoveNotification;
    //This method must be called to enable the activation of notifications;
    public void SubscribeOnGameEvents() {
    }

    //This method is called when the application is paused and push notifications are being prepared;
    public void OnActivateNotifications() {
    }
}
