/*
 * Keeps pending notifications in memory while the app runs and hands them to the system only when
 * the app leaves the foreground. The observer adds, updates and removes entries keyed by id, and
 * each entry is stored with an absolute due time in Unix seconds. On pause or quit, each entry is
 * scheduled with its remaining delay. On resume, all scheduled notifications are cancelled again
 * and the launch notification, if any, is reported. Nothing reaches the system until Initialize
 * supplies the handler and observer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = System.Object;

namespace NotificationEnx {
    public abstract class LocalNotificationManager : NotificationManager<LocalNotificationData> {
        protected LocalNotificationManager() { }
    }

    public abstract class PushNotificationManager : NotificationManager<PushNotificationData> {
        protected PushNotificationManager() { }
    }
    
    public abstract class NotificationManager<T> : MonoBehaviour where T : NotificationData {
        public event Action<int> OnStartFromNotification;

        private INotificationHandler<T> _notificationHandler;
        private INotificationObserver<T> _notificationObserver;

        /// <summary>
        /// Pairs the data with its due time so the remaining delay can be recomputed at each pause.
        /// </summary>
        struct NotificationCallInfo {
            public readonly T NotificationData;
            public readonly uint CallUnixTime;

            public NotificationCallInfo(T notificationData, uint time) {
                NotificationData = notificationData;
                CallUnixTime = time;
            }
        }

        private Dictionary<int, NotificationCallInfo> Notifications =
            new Dictionary<int, NotificationCallInfo>();

        /// <summary>
        /// Resuming cancels everything scheduled because the entries stay in the dictionary and are
        /// scheduled again at the next pause; it then checks whether the app was opened from a
        /// notification.
        /// </summary>
        private void OnApplicationPause(bool pause) {
            if(pause) {
                ActivateAllNotifications();
            }
            else {
                DiactivateAllNotifications();
                CheckNotificationCallback();
            }
        }

        private void OnApplicationQuit() {
            ActivateAllNotifications();
        }

        protected void Initialize(INotificationHandler<T> notificationHandler, INotificationObserver<T> notificationObserver) {
            _notificationHandler = notificationHandler;
            _notificationObserver = notificationObserver;

            // Unsubscribing first keeps a repeated Initialize from attaching the same handler
            // twice.
            _notificationObserver.OnAddOrUpdateNotification -= AddOrUpdateNotification;
            _notificationObserver.OnAddOrUpdateNotification += AddOrUpdateNotification;

            _notificationObserver.OnRemoveNotification -= RemoveNotification;
            _notificationObserver.OnRemoveNotification += RemoveNotification;

            _notificationObserver.SubscribeOnGameEvents();

            // Covers a launch from a notification, which comes before any pause and resume.
            CheckNotificationCallback();
        }

        protected void Deinitialize() {
            if(_notificationObserver == null)
                return;

            _notificationObserver.OnAddOrUpdateNotification -= AddOrUpdateNotification;
            _notificationObserver.OnRemoveNotification -= RemoveNotification;

            // Drops every pending entry and cancels everything already scheduled.
            ClearNotifications();
        }

        private void CheckNotificationCallback() {
            if(_notificationHandler == null)
                return;

            int id;
            // The handler reports whether the app was opened from a notification and, if so, which
            // id.
            bool isFromNotification = _notificationHandler.GetNotificationCallbackInfo(out id);

            if(isFromNotification) {
                StartFromNotification(id);
                OnStartFromNotification?.Invoke(id);
            }
        }

        /// <summary>
        /// Called before OnStartFromNotification is raised, so subclasses react first.
        /// </summary>
        protected virtual void StartFromNotification(int id) { }


        private void AddOrUpdateNotification(string typename, T data) {
            int id = CalcHash(typename);
            AddOrUpdateNotification(id, data);
        }

        private void AddOrUpdateNotification(int id, T data) {
            // Milliseconds are truncated to whole seconds, e.g. now 1000 with 90500 ms gives due time 1090.
            var unixTime = _notificationHandler.GetNowUnixTime() + (uint) (data.Delay_ms/1000);

            if(Notifications.ContainsKey(id))
                Notifications[id] = new NotificationCallInfo(data, unixTime);
            else
                Notifications.Add(id, new NotificationCallInfo(data, unixTime));
        }

        private void RemoveNotifications(int[] ids) {
            foreach(var id in ids)
                RemoveNotification(id);
        }

        private void RemoveNotification(string typename) {
            int id = CalcHash(typename);
            RemoveNotification(id);
        }

        /// <summary>
        /// Also cancels the id with the handler, in case it is already scheduled.
        /// </summary>
        private void RemoveNotification(int id) {
            if(Notifications.ContainsKey(id))
                Notifications.Remove(id);

            _notificationHandler?.CancelNotification(id);
        }

        private void ClearNotifications() {
            Notifications.Clear();
            DiactivateAllNotifications();
        }

        private void ActivateAllNotifications() {
            if(_notificationHandler == null || _notificationObserver == null)
                return;

            _notificationObserver.OnActivateNotifications();

            var minDelay = _notificationHandler.MinSendingDelay;
                //in seconds
            var unixTime = _notificationHandler.GetNowUnixTime();

            var notificationSendingIdStack = new List<int>();

            foreach(KeyValuePair<int, NotificationCallInfo> kv in Notifications) {
                var   id               = kv.Key;
                var   notificationTime = kv.Value;
                var   eventData        = notificationTime.NotificationData;
                var   eventUnixTime    = notificationTime.CallUnixTime;
                // Example: due at 1090, now 1085 and a minimum of 1 gives dif 5, so the
                // notification is sent with 5000 ms; a dif of 0 or a past due time goes to the
                // removal list instead.
                long dif = (long)eventUnixTime - unixTime;

                if(dif >= minDelay) {
                    // This overwrites Delay_ms on the stored data object itself, since T is a
                    // class.
                    eventData.Delay_ms = dif*1000;

                    _notificationHandler.SendNotification(id, eventData);
                }
                else {
                    notificationSendingIdStack.Add(id);
                }
            }

            // Removal waits until the loop ends because a Dictionary can't be changed while it is
            // being enumerated; removed ids are also cancelled with the handler.
            if(notificationSendingIdStack.Count > 0)
                RemoveNotifications(notificationSendingIdStack.ToArray());
        }

        private void DiactivateAllNotifications() {
            if(_notificationHandler != null)
                _notificationHandler.CancelAllNotifications();
        }

        /// <summary>
        /// Lets subclasses test a launch id against a type name using the same hash as the ids
        /// stored here.
        /// </summary>
        protected bool IsEqualIdAndTypename(int id, string typename) {
            int typeId = CalcHash(typename);
            return typeId == id;
        }

        private int CalcHash(string target) {
            return target.GetHashCode() & int.MaxValue;
        }
    }
}
