/*
 * Game-side local notification manager. It is a scene singleton that, when its serialized flag is
 * set, initializes the base manager with the local handler and observer at Start. It also splits
 * each notification id that launched the app into an event type and a parameter.
 */
using System;

public class LocalNotificationManager : NotificationEnx.LocalNotificationManager {

		
    public static LocalNotificationManager instance { get {

		// Reuses a component already in the scene before creating a GameObject named after the
		// type.
		if(_instance == null){
            _instance = UnityEngine.Object.FindObjectOfType<LocalNotificationManager>();
            if(_instance == null){
                _instance = new UnityEngine.GameObject($"{typeof (LocalNotificationManager)}").AddComponent<LocalNotificationManager>();

            }
        }
        return _instance;
    }  }
    
    private static LocalNotificationManager _instance;
		
    [UnityEngine.SerializeField]
    private bool EnableLocalNotification = false;
		
    private LocalNotificationManager(){}

    /// <summary>
    /// Separate from the base class event of the same name, which the base raises with the raw id
    /// right after StartFromNotification returns.
    /// </summary>
    public event Action<NotificationEventType, short> OnStartFromNotification;

    void Start() {
        if (EnableLocalNotification) EnableNotifications();
    }

    public void EnableNotifications() {
        Initialize(LocalNotificationHandler.instance, LocalNotificationObserver.instance);
    }

    public void DisableNotifications() { Deinitialize(); }

    public void EnableNotification(NotificationEventType notification) {
        LocalNotificationObserver.instance.SetNotificationEnabled(notification, true);
    }

    public void DisableNotification(NotificationEventType notification) {
        LocalNotificationObserver.instance.SetNotificationEnabled(notification, false);
    }

    protected override void StartFromNotification(int id)
    {
        short parameter;
        NotificationEventType type = NotificationEventTypeExtensions.ParseFromId(id, out parameter);
        OnStartFromNotification?.Invoke(type, parameter);

        UnityEngine.Debug.Log($"Start From notification id = {type}");
    }
}
