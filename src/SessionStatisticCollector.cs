/*
 * Measures session length and adds it to the session statistic, keyed by user level. Each server
 * time sync stores the current time as SessionStart in prefs. Each statistic take stores the
 * current time as SessionEnd and records end minus start. It then moves SessionStart up to the
 * end, so the next take counts only the time since.
 */
using System.Collections.Generic;
using SaveManagerNamespace;

public class SessionStatisticCollector : IStatisticCollector
{
    private int lastSessionTime;

    public void Initialize()
    {
        StartCollect();
    }

    public void StartCollect()
    {
        // Each server sync overwrites the stored start, so a session runs from the latest sync or
        // statistics take to the next statistics take.
        UnixTime.OnServerTimeSync += StartSession;
        StatisticsCollector.OnTakeStatistic += OnTakeStatistic;
    }

    public void StopCollect()
    {
        UnixTime.OnServerTimeSync -= StartSession;
        StatisticsCollector.OnTakeStatistic -= OnTakeStatistic;
    }

    private void OnTakeStatistic()
    {
        EndSession();
        AddSessionToStat();
    }

    private void AddSessionToStat()
    {
        var end = (int) PrefsManager.GetObj(PrefsTypes.SessionEnd);
        var start = (int) PrefsManager.GetObj(PrefsTypes.SessionStart);
        lastSessionTime = end - start;
        // Example: start 1000 and end 1600 records 600 and moves start to 1600. A start of 0 means
        // no sync has stored one, and a non-positive span is skipped without moving start.
        if (start == 0 || lastSessionTime <= 0) return;
        PrefsManager.SetObj(PrefsTypes.SessionStart, end);
        SendStat();
    }

    private void SendStat()
    {
        // With no User instance the span is not recorded, but SessionStart has already moved
        // forward, so that time is lost.
        if (!User.instance) return;
        var level = User.instance.userLevel;
        var keys = new List<string> { level.ToString(), "sum" };
        StatisticsCollector.instance.AddToStat(StatisticType.session, lastSessionTime, keys);
    }

    private static void EndSession()
    {
        var nowTime = UnixTime.instance.GetNowTime();
        PrefsManager.SetObj(PrefsTypes.SessionEnd, nowTime);
    }

    private static void StartSession()
    {
        var nowTime = UnixTime.instance.GetNowTime();
        PrefsManager.SetObj(PrefsTypes.SessionStart, nowTime);
    }
}
