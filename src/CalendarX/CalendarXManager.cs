/*
 * Holds the daily-reward calendar state: a lazily created singleton loads the calendar config
 * model and the player's save from the user JSON. It replaces the save with a fresh set of the
 * config days when none exists or its cycle has run out. Callers reach the save through
 * GetCalendarSave, which runs Initialization on first access, and NowTime is the clock all day
 * arithmetic uses. The save stays null if the config model is missing, so callers must handle
 * null.
 */
using UnityEngine;
using System;
using SuperBank;


namespace CalendarX
{
    public class CalendarXManager : MonoBehaviour
    {
        private static CalendarXManager _instance;
        private CalendarXSaveData calendarSave;
        private CalendarXData calendarData;

        /// <summary>
        /// Current Unix time in seconds plus addTime; every day calculation in the calendar
        /// compares against this value.
        /// </summary>
        public static int NowTime { get { return UnixTime.instance.GetNowTime() + addTime; } }
        public static CalendarXManager instance
        {
            get
            {
                // Reuses a manager already in the scene; only when none is found is a new
                // GameObject created to host one.
                if (_instance == null)
                {
                    _instance = FindObjectOfType(typeof(CalendarXManager)) as CalendarXManager;
                }
                if (_instance == null)
                {
                    GameObject bankGO = new GameObject();
                    _instance = bankGO.AddComponent<CalendarXManager>();
                }
                return _instance;
            }
        }
        public static CalendarXSaveData GetCalendarSave
        {
            get
            {
                // Loads on first access; while the save is still null (for example with no config
                // model), every access retries Initialization.
                if (instance.calendarSave == null)
                    Initialization();
                return instance.calendarSave;
            }
        }
        private static int addTime = 0;

        public static void Initialization()
        {
            // Config must be loaded before the save, because CheckFirstStart at the end of
            // LoadSave reads calendarData.
            instance.LoadData();
            instance.LoadSave();
        }

        private void LoadData()
        {
            calendarData = GameData.GetModel<CalendarXData>();
        }

        private void LoadSave()
        {
            try
            {
                // Any failing Parse or lookup throws into the catch, so one malformed entry
                // discards the whole server save; calendarSave is only assigned after every day
                // has parsed.
                var serverCalendarData = SceneGameData.instance.userJsonFile["CalendarX"];
                int starTime = int.Parse(serverCalendarData["StartTime"].ToString());
                CalendarXDayData[] daysData = new CalendarXDayData[serverCalendarData["Days"].Count];
                for (int i = 0; i < serverCalendarData["Days"].Count; i++)
                {
                    int index = int.Parse(serverCalendarData["Days"][i]["Index"].ToString());
                    bool open = bool.Parse(serverCalendarData["Days"][i]["open"].ToString());
                    bool taked = bool.Parse(serverCalendarData["Days"][i]["taked"].ToString());
                    int[] rewardSids = new int[serverCalendarData["Days"][i]["rewardSid"].Count];
                    int[] rewardCounts = new int[rewardSids.Length];
                    for (int j = 0; j < rewardSids.Length; j++)
                    {
                        rewardSids[j] = int.Parse(serverCalendarData["Days"][i]["rewardSid"][j].ToString());
                        rewardCounts[j] = int.Parse(serverCalendarData["Days"][i]["rewardCount"][j].ToString());
                    }

                    CalendarXDayData dayData = new CalendarXDayData() { Index = index, open = open, taked = taked, rewardSid = rewardSids, rewardCount = rewardCounts };
                    daysData[i] = dayData;
                }
                calendarSave = new CalendarXSaveData(starTime, daysData);
            }
            catch (Exception e)
            {
                Debug.Log("Create new Save for CalendarX." + e);
            }
            CheckFirstStart();
        }

        private void CheckFirstStart()
        {
            if (calendarData == null)
                return;
            // Resets when there is no save or more than (Days - 1) days have passed: with 8 days
            // the limit is 7 * 86400 = 604800 seconds after StartTime.
            if (calendarSave == null || NowTime - calendarSave.StartTime > (calendarSave.Days.Length - 1) * 24 * 3600 )
            {
                int newStartTime = UnixTime.instance.GetTodayTime();
                CalendarXDayData[] saveDays = new CalendarXDayData[calendarData.Days.Length];
                for (int i = 0; i < calendarData.Days.Length; i++)
                {
                    // The new save is built from Clone() of each config day rather than from the
                    // config entries themselves.
                    saveDays[i] = calendarData.Days[i].Clone();
                }
                calendarSave = new CalendarXSaveData(newStartTime, saveDays);
            }
        }

        public static object GetSaveData()
        {
            return GetCalendarSave;
        }
    }
    [System.Serializable]
    public class CalendarXSaveData
    {
        public int StartTime;
        public CalendarXDayData[] Days;
        public CalendarXSaveData(int startTime, CalendarXDayData[] days)
        {
            StartTime = startTime;
            Days = days;
        }

    }

}
