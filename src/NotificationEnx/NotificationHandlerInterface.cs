namespace NotificationEnx {
    /// <summary>
    /// Platform backend used by NotificationManager and NotificationEnx. Ids are ints, and a
    /// typename maps to one through the masked hash.
    /// </summary>
    public interface INotificationHandler<T> {

        /// <summary>
        ///   Min dalay in seconds for notification (SendNotification)
        /// </summary>
        uint MinSendingDelay { get; }

        void SendNotification(  int id, T notificationData);
        void CancelNotification(int id);
        void CancelAllNotifications();

        /// <summary>
        ///   Get notification info if application has been started from it.
        /// </summary>
        bool GetNotificationCallbackInfo(out int id);

        /// <summary>
        /// Must use the same clock as the due times computed in AddOrUpdateNotification.
        /// </summary>
        uint GetNowUnixTime();
    }

    public interface ILocalNotificationHandler : INotificationHandler<LocalNotificationData> { }
    public interface IPushNotificationHandler : INotificationHandler<PushNotificationData> { }
}
