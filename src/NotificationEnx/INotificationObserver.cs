using System;

namespace NotificationEnx {
    /// <summary>
    /// Game side of the notification system: it watches game events and tells the manager which
    /// notification to add, update or remove, keyed by id.
    /// </summary>
    public interface INotificationObserver<T> where T : NotificationData {
        event Action<int, T> OnAddOrUpdateNotification;
        event Action<int> OnRemoveNotification;

        /// <summary>
        /// Called once when the manager initializes, to attach the observer to game events.
        /// </summary>
        void SubscribeOnGameEvents();

        /// <summary>
        /// Called when the app pauses, just before the pending notifications are scheduled.
        /// </summary>
        void OnActivateNotifications();
    }
}
