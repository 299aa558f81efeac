/*
 * Sends and cancels notifications through a handler, addressing each one by an int id that is
 * either given directly or derived from a type name. LocalNotificationEnx and PushNotificationEnx
 * fix the data type and take the matching handler interface.
 */
namespace NotificationEnx
{
    public class LocalNotificationEnx : NotificationEnx<LocalNotificationData>
    {
        public LocalNotificationEnx(ILocalNotificationHandler localNotificationHandler) : base(localNotificationHandler) { }
    }

    public class PushNotificationEnx : NotificationEnx<PushNotificationData>
    {
        public PushNotificationEnx(IPushNotificationHandler pushNotificationHandler) : base(pushNotificationHandler) { }
    }

    public class NotificationEnx<T> where T : NotificationData {

        private INotificationHandler<T> _notificationHandler;

        public NotificationEnx(INotificationHandler<T> NotificationHandler) {
            _notificationHandler = NotificationHandler;
        }

        public void Send(string typename, T data) {
            int id = CalcHash(typename);
            _notificationHandler.SendNotification(id, data);
        }

        public void Send(int id, T data) {
            _notificationHandler.SendNotification(id, data);
        }

        public void Cancel(string typename) {
            int id = CalcHash(typename);
            _notificationHandler.CancelNotification(id);
        }

        public void Cancel(int id) {
            _notificationHandler.CancelNotification(id);
        }

        public void CancelAll() {
            _notificationHandler.CancelAllNotifications();
        }

        /// <summary>
        /// Clearing the sign bit keeps ids non-negative. Distinct names can still share an id, and
        /// the same formula in NotificationManager maps the same names to the same ids there.
        /// </summary>
        private int CalcHash(string target) {
            return target.GetHashCode() & int.MaxValue;
        }
    }
}
