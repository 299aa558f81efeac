/*
 * Runs one timed game event from its configured data. LoadGameData reads the event model, starts
 * EventTimeManager under "gameevent" and builds the event object from its Type; it stops early
 * when the id is 0 or the type is unknown. Once server time is ready, the button is shown if
 * CheckAccessToEvent passes, and a timer tick drives the countdown label until the end. While the
 * component is enabled, level-ups re-evaluate the button.
 */
using System;
using UnityEngine;
using GameDataModel;
using System.Collections.Generic;
using System.Linq;

public class GameEventManager : MonoBehaviour, IStartManager
{
    private static GameEventManager _instance;

    public EventDataModel GetEventData { get; set; }
    public IGameEvent currentEvent { get; private set; }

    [SerializeField] private GameObject eventButton;
    [SerializeField] private UILabel timeLabel;

    public int eventId;
    /// <summary>
    /// Minimum user level, copied from the event config and checked in CheckAccessToEvent.
    /// </summary>
    private int level;
    public event Action OnStartEvent;
    public event Action OnEndEvent;

    public static GameEventManager instance
    {
        get
        {
            if (_instance == null) _instance = GameObject.FindObjectOfType<GameEventManager>();
            return _instance;
        }
    }

    public void LoadGameData()
    {
        GetEventData = GameData.GetModel<EventDataModel>();
        eventId = GetEventData.eventData.Id;
        level = GetEventData.eventData.Level;

        // An id of 0 means no event: currentEvent stays null, so GetSaveData returns null.
        if (eventId == 0)
            return;

        EventTimeManager.instance.Initialization(eventId, "gameevent");
        
        switch (GetEventData.eventData.Type)
        {
            // Only this type is handled; any other type returns before InitializationGameEvent,
            // leaving currentEvent unset.
            case "GETreasureMap":
                currentEvent = new MapOfTreasuresEvent();
                break;

            default:
                return;
        }

        InitializationGameEvent();
    }

    private void User_UserLvlUp(int level)
    {
        NGUITools.SetActive(eventButton, CheckAccessToEvent());
    }

    private void Timer_OnTick()
    {
        // Before the start time, the button is hidden but the tick stays subscribed and keeps
        // checking.
        if (UnixTime.instance.GetNowTime() < EventTimeManager.instance.androidStartTime)
        {
            NGUITools.SetActive(eventButton, false);
            return;
        }


        timeLabel.text = TimeConverter.timeToDays(EventTimeManager.instance.androidEndTime - UnixTime.instance.GetNowTime());

        // Ends only when strictly past the end time; at exactly the end time the label shows zero
        // and the tick stays subscribed.
        if (!(UnixTime.instance.GetNowTime() > EventTimeManager.instance.androidEndTime)) return;

        Timer.OnTick -= Timer_OnTick;
        NGUITools.SetActive(eventButton, false);
    }

    private bool CheckAccessToEvent()
    {
        // One configured world must match the current world name. An empty Worlds map passes this check.
        if (GetEventData.eventData.Worlds.Any() &&
            !GetEventData.eventData.Worlds.Any(kvp => kvp.Value.ToString() == WorldManager.instance.currentWorldName))
            return false;

        if (User.instance.userLevel < level)
            return false;

        if (WorldManager.instance.IsTutorial || WorldManager.instance.IsFriendWorld)
            return false;

        if (eventId == 0)
            return false;

        // Here the end time itself already counts as ended, unlike the strict check in
        // Timer_OnTick.
        if (UnixTime.instance.GetNowTime() >= EventTimeManager.instance.androidEndTime)
            return false;

        return true;
    }

    private void InitializationGameEvent()
    {
        // The handler runs at once if server time is known and otherwise waits for it, while the
        // event's own Initialization runs immediately either way.
        if (EventTimeManager.instance.IsTimeFromServerReady)
            OnTimeFromServerReady();
        else
            EventTimeManager.OnTimeFromServerReady += OnTimeFromServerReady;

        currentEvent.Initialization();
    }

    private void OnTimeFromServerReady()
    {
        timeLabel.text = TimeConverter.timeToDays(EventTimeManager.instance.androidEndTime - UnixTime.instance.GetNowTime());
        NGUITools.SetActive(eventButton, CheckAccessToEvent());
        // Removing itself keeps later server-time notices from re-running this setup.
        EventTimeManager.OnTimeFromServerReady -= OnTimeFromServerReady;

        if (!CheckAccessToEvent()) return;

        // Removing before adding keeps a single tick subscription if this handler runs again.
        Timer.OnTick -= Timer_OnTick;
        Timer.OnTick += Timer_OnTick;
    }

    public object GetSaveData()
    {
        return currentEvent != null ? currentEvent.GetSave() : null;
    }

    public void OpenGameEventWindow()
    {
        currentEvent.OpenWindow();
    }

    public void StartGameEvent()
    {
        if(OnStartEvent != null)
            OnStartEvent();
    }

    public void EndGameEvent()
    {
        if (OnEndEvent != null)
            OnEndEvent();
    }

    private void OnEnable()
    {
        User.UserLvlUp += User_UserLvlUp;
    }

    private void OnDisable()
    {
        User.UserLvlUp -= User_UserLvlUp;
    }
}
