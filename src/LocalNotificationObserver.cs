/*
 * Singleton that schedules local notifications by raising OnAddOrUpdateNotification with an id
 * from ToNotificationId and a LocalNotificationData, and cancels them through
 * OnRemoveNotification. Each type's on/off flag lives in PlayerPrefs. SubscribeOnGameEvents
 * re-applies the enabled types at start, hooking energy and daily-bonus events, while
 * OnActivateNotifications, run on pause, schedules production and come-back reminders. Both events
 * are invoked without a null check, so a listener must be attached before any of these paths runs.
 */
using System;
using System.Linq;
using UnityEngine;
using NotificationEnx;

/// <summary>
/// Manages the Golden Frontier local notifications.
/// </summary>
public class LocalNotificationObserver : ILocalNotificationObserver {
    /// <summary>
    /// Title used for every notification built here.
    /// </summary>
    const string Title = "Golden Frontier";

    static LocalNotificationObserver _instance = null;

    //Constants and properties
    const string NotificationsNameInPlayerPrefs = "Notifications";

    /// <summary>
    /// A type with no stored flag reads as enabled.
    /// </summary>
    const int NotificationEnabledByDefault = 1;

    /// <summary>
    /// Minimum gap between energyLimit and current energy before EnergyChanged schedules anything.
    /// </summary>
    const int ThresholdEnergyNotification = 20;

    /// <summary>
    /// ProductionComplete schedules only when the longest GetWorkTime is at least this; below it,
    /// the notification is removed.
    /// </summary>
    const int ThresholdCraftTime = 3600;

    LocalNotificationObserver() {}

    /// <summary>
    /// Created lazily on first access; the private constructor makes this the only way to get an
    /// instance.
    /// </summary>
    public static LocalNotificationObserver instance { get { if (_instance == null) _instance = new LocalNotificationObserver(); return _instance; } }

    //Your custom class must support OnAddOrUpdateNotification and OnRemoveNotification;
    public event Action<int, LocalNotificationData> OnAddOrUpdateNotification;
    public event Action<int> OnRemoveNotification;

    //This method must be called to enable the activation of notifications;
    public void SubscribeOnGameEvents() {
        //You need to create all putshes you wish to use and include them in settings;
        //If NotificationButtonToggle uses the SetNotificationEnabled method;
        //Then you need to execute SetNotificationEnabled with true when you start the game;
        if (CheckNotificationEnabled(NotificationEventType.EnergyRestored)) SetNotificationEnabled(NotificationEventType.EnergyRestored, true);
        // Disabled types are skipped, so startup raises no removals for them; ComeBack and
        // ProductionComplete are handled in OnActivateNotifications instead.
        if (CheckNotificationEnabled(NotificationEventType.AnnuityReward)) SetNotificationEnabled(NotificationEventType.AnnuityReward, true);
        if (CheckNotificationEnabled(NotificationEventType.NewEvent)) SetNotificationEnabled(NotificationEventType.NewEvent, true);
        if (CheckNotificationEnabled(NotificationEventType.NewMiniGame)) SetNotificationEnabled(NotificationEventType.NewMiniGame, true);
        if (CheckNotificationEnabled(NotificationEventType.EventMessage)) SetNotificationEnabled(NotificationEventType.EventMessage, true);
        if (CheckNotificationEnabled(NotificationEventType.TakeReward)) SetNotificationEnabled(NotificationEventType.TakeReward, true);
    }

    //This method is called when the application is paused and push notifications are being prepared;
    public void OnActivateNotifications() {
        //Here you need to check the necessary conditions to launch the necessary notifications;
        if (CheckNotificationEnabled(NotificationEventType.ProductionComplete)) ProductionComplete();

        //Some notifications, like an inactive player, can work on the same tour, shifting the time;
        if (CheckNotificationEnabled(NotificationEventType.ComeBack)) {
            // All seven reminders share the ComeBack id and differ only in delay, from 1 to 90
            // days, and in message.
            ComeBack(1, Lang.localeDictionary["flash:1544534421175"]);
            ComeBack(3, Lang.localeDictionary["flash:1544534599037"]);
            ComeBack(7, Lang.localeDictionary["flash:1544534674723"]);
            ComeBack(21, Lang.localeDictionary["flash:1544534823580"]);
            ComeBack(30, Lang.localeDictionary["flash:1544534907827"]);
            ComeBack(60, Lang.localeDictionary["flash:1544534945962"]);
            ComeBack(90, Lang.localeDictionary["flash:1544535026451"]);
        }
    }

    public void SetNotificationEnabled(NotificationEventType notification, bool enabled) {
        switch (notification) {
            case NotificationEventType.EnergyRestored:
                // Unsubscribing first keeps repeated enable calls from attaching EnergyChanged
                // twice.
                EnergyManager.instance.OnEnergyChanged -= EnergyChanged;

                if (enabled) {
                    // Evaluates the current energy at once, so a notification is scheduled without
                    // waiting for a change.
                    EnergyChanged(0);
                    EnergyManager.instance.OnEnergyChanged += EnergyChanged;
                }
                break;
            case NotificationEventType.AnnuityReward:
                break;
            case NotificationEventType.NewEvent:
                break;
            case NotificationEventType.NewMiniGame:
                break;
            case NotificationEventType.EventMessage:
                break;
            case NotificationEventType.TakeReward:
                // The subscription step is skipped while the bonus manager does not exist, but the
                // flag below is still saved.
                if (EverydayBonusManager.instance != null) {
                    EverydayBonusManager.instance.OnBonusTaked -= BomusTaked;
                    if (enabled)
                        EverydayBonusManager.instance.OnBonusTaked += BomusTaked;
                }
                break;
        }

        // The key is the prefix plus the enum's numeric value, e.g. Notifications3 for a value of
        // 3; CheckNotificationEnabled reads the same key.
        PlayerPrefs.SetInt(NotificationsNameInPlayerPrefs + notification.ToString("D"), enabled ? 1 : 0);

        // Disabling also cancels any notification already scheduled under the type's id.
        if(!enabled)
            OnRemoveNotification(notification.ToNotificationId());
    }

    //Check whether the notification is enabled for the current player;
    public bool CheckNotificationEnabled(NotificationEventType notification) {
        int enabled = PlayerPrefs.GetInt(NotificationsNameInPlayerPrefs + notification.ToString("D"), NotificationEnabledByDefault);
        return enabled != 0;
    }

    //Energy increased notification;
    void EnergyChanged(int amountOfChange) {
        var type = NotificationEventType.EnergyRestored;

        var message = Lang.localeDictionary["flash:1544534005014"];

        // amountOfChange is not used; the decision rests on the gap. For example, a limit of 100
        // with 75 held gives 25 and schedules, while 85 held gives 15 and leaves any earlier
        // notification untouched.
        int energyLeft = Stock.instance.energyLimit - Stock.instance.GetMaterialCount(Stock.ENERGY);
        //Check the minimum energy threshold for sending notifications;
        if (energyLeft >= ThresholdEnergyNotification) {
            long notificationTime = 1200000;

            OnAddOrUpdateNotification(type.ToNotificationId(), LocalNotificationData.Construct(notificationTime, Title, message));
        }
    }

    //Notification of the completion of the work of the building;
    void ProductionComplete() {
        var type = NotificationEventType.ProductionComplete;

        var message = Lang.localeDictionary["flash:1544534078279"];

        var buildings = GameObject.FindObjectsOfType<Building>();

        // With no Building objects found, neither scheduling nor removal happens.
        if (buildings != null && buildings.Length > 0) {
            // Keeps the building with the largest GetWorkTime; on a tie, the later one in the
            // array wins.
            var building = buildings.Aggregate((b1, b2) => (b1.GetWorkTime() > b2.GetWorkTime()) ? b1 : b2);

            int workTime = building.GetWorkTime();

            //The minimum craft time for sending the notification;
            if (workTime >= ThresholdCraftTime) {
                // The work time is multiplied by 1000 before being passed, so 5000 becomes
                // 5,000,000.
                long notificationTime = workTime * 1000;
                OnAddOrUpdateNotification(type.ToNotificationId(), LocalNotificationData.Construct(notificationTime, Title, message));
            } else {
                OnRemoveNotification(type.ToNotificationId());
            }
        }
    }

    //Annuity Reward Notification;
    void AnnuityReward(int startTime) {
        var type = NotificationEventType.AnnuityReward;
        var message = Lang.localeDictionary["flash:1544534150958"];
        int nowTime = UnixTime.instance.GetNowTime();
        // The delay is the start time minus UnixTime's current time, passed as an int; a start
        // already in the past gives a negative delay.
        int notificationTime = startTime - nowTime;

        OnAddOrUpdateNotification(type.ToNotificationId(), LocalNotificationData.Construct(notificationTime, Title, message));
    }

    void NewEvent(int eventSid, int startTime) {
        var type = NotificationEventType.NewEvent;
        var message = Lang.localeDictionary["flash:1544534227316"];
        int nowTime = UnixTime.instance.GetNowTime();
        int notificationTime = startTime - nowTime;

        // The sid is cast to short and passed to ToNotificationId, so different sids can yield
        // different ids; the cast keeps only the low 16 bits.
        OnAddOrUpdateNotification(type.ToNotificationId((short)eventSid), LocalNotificationData.Construct(notificationTime, Title, message));
    }

    void NewMiniGame(int miniGameSid, int startTime) {
        var type = NotificationEventType.NewMiniGame;
        var message = Lang.localeDictionary["flash:1525771927408"];
        int nowTime = UnixTime.instance.GetNowTime();
        int notificationTime = startTime - nowTime;

        OnAddOrUpdateNotification(type.ToNotificationId((short)miniGameSid), LocalNotificationData.Construct(notificationTime, Title, message));
    }

    void EventMessage(string message, int messageTime) {
        var type = NotificationEventType.EventMessage;
        int nowTime = UnixTime.instance.GetNowTime();
        int notificationTime = messageTime - nowTime;
        OnAddOrUpdateNotification(type.ToNotificationId(), LocalNotificationData.Construct(notificationTime, Title, message));
    }

    void ComeBack(int days, string message) {
        var type = NotificationEventType.ComeBack;
        
        // The delay is given as a whole number of days in a TimeSpan rather than as a number.
        OnAddOrUpdateNotification(type.ToNotificationId(), LocalNotificationData.Construct(new TimeSpan(days, 0, 0, 0, 0), Title, message));
    }

    void BomusTaked() {
        var type = NotificationEventType.TakeReward;
        var message = Lang.localeDictionary["flash:1544535103218"];

        // Each bonus taken reschedules this reminder one day ahead under the same id.
        OnAddOrUpdateNotification(type.ToNotificationId(), LocalNotificationData.Construct(new TimeSpan(1, 0, 0, 0, 0), Title, message));
    }
}
