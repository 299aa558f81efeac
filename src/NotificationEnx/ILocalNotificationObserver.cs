/*
 * Narrows the generic notification observer to local notification data.
 */
namespace NotificationEnx {
    public interface ILocalNotificationObserver : INotificationObserver<LocalNotificationData> {
    }
}
