/*
 * Narrows the generic notification observer to push notification data.
 */
namespace NotificationEnx {
    public interface IPushNotificationObserver : INotificationObserver<PushNotificationData> {
    }
}
