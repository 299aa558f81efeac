using System;
using LitJson;
using UnityEngine;

/// <summary>
/// Start and end time of the current game event or mini-game, read from the "androidTime" block of
/// its entry in the app data. Listeners that subscribe before the times are read are told once they
/// are.
/// </summary>
public class EventTimeManager
{
    private static EventTimeManager _instance;

    private EventTimeManager()
    {
        timeFromServer = new EventTime();
    }

    public static EventTimeManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new EventTimeManager();
            }
            return _instance;
        }
    }

    public static event Action OnTimeFromServerReady;

    public EventTime timeFromServer;

    public bool IsTimeFromServerReady { get; private set; }

    public int androidStartTime
    {
        get { return timeFromServer.startTime; }
    }

    public int androidEndTime
    {
        get { return timeFromServer.endTime; }
    }

    /// <summary>
    /// Reads section/id/androidTime. An entry without times leaves both at 0, which ends the event
    /// at once.
    /// </summary>
    public void Initialization(int id, string section)
    {
        timeFromServer = new EventTime();
        try
        {
            JsonData times = GameData.instance.jsonData[section][id.ToString()]["androidTime"];
            timeFromServer.startTime = int.Parse(times["begin"].ToString());
            timeFromServer.endTime = int.Parse(times["end"].ToString());
        }
        catch (Exception e)
        {
            Debug.LogWarning("No event time for " + section + "/" + id + ". " + e.Message);
        }

        IsTimeFromServerReady = true;
        if (OnTimeFromServerReady != null)
        {
            OnTimeFromServerReady();
        }
    }

    public class EventTime
    {
        public int startTime;
        public int endTime;
    }
}
