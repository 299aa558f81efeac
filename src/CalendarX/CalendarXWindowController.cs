/*
 * Bank section that opens the calendar window and hands the view the save, the current day index
 * and a claim callback. A claim looks the day up by Index, sums its rewards into Stock and marks
 * it taken. After the day whose Index is Days.Length - 2 is claimed, it reopens the view so the
 * final item can become claimable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SuperBank;
using UnityEngine;

namespace CalendarX
{
    public class CalendarXWindowController : MonoBehaviour, IBankSection
    {
        [SerializeField] private CalendarXWindowView windowView;

        public void OpenWindow(int ID, Hashtable data)
        {
            Initialization();
        }
        public void HideSection()
        {}

        public bool IsThinDown { get { return true; } }
        public event Action<int, int> OnScroll;
        private int GetCurrentDay()
        {
            // Whole days since StartTime, floored: 1.5 days (129600 s) gives 1, and a time before
            // StartTime gives a negative day.
            return Mathf.FloorToInt((CalendarXManager.NowTime - CalendarXManager.GetCalendarSave.StartTime) / (24f * 60 * 60));
        }

        private void Initialization()
        {
            if (CalendarXManager.GetCalendarSave == null)
                return;
            windowView.OpenWindow(CalendarXManager.GetCalendarSave, GetReward, GetCurrentDay(),CanGetlastReward());
        }

        private bool GetReward(int dayIndex)
        {
            CalendarXDayData dayData = CalendarXManager.GetCalendarSave.Days.FirstOrDefault(x => x.Index == dayIndex);
            Dictionary<int, int> rewardDict = GetRewardDict(dayData, dayIndex);
            if (rewardDict == null)
                return false;
            Stock.instance.AddAll(rewardDict);
            dayData.taked = true;
            foreach (var item in rewardDict)
            {
                Window.MakeFly(item.Key, transform, 0f);
            }
            // Reopening recomputes CanGetlastReward, so the final item can switch to available
            // right after this claim.
            if (dayIndex == CalendarXManager.GetCalendarSave.Days.Length - 2)//last day - last reward day
            {
                windowView.OpenWindow(CalendarXManager.GetCalendarSave, GetReward, GetCurrentDay(), CanGetlastReward());
            }
            return true;
        }

        private bool CanGetlastReward()
        {
            // True when every day except the final one is taken; the final entry is not checked.
            var mass = CalendarXManager.GetCalendarSave.Days;
            for (int i = 0; i < mass.Length - 1; i++)
            {
                if (!mass[i].taked)
                    return false;
            }
            return true;
        }

        private Dictionary<int, int> GetRewardDict(CalendarXDayData dayData, int dayIndex)
        {
            if (dayData == null)
            {
                UnityEngine.Debug.LogError("No data abouth day:" + dayIndex);
                return null;
            }
            if (dayData.rewardSid == null)
            {
                UnityEngine.Debug.LogError("No reward data in day:" + dayIndex);
                return null;
            }
            // Already taken days yield null, so a repeated click grants nothing. Rewards with the
            // same sid are summed and a missing count defaults to 1: sids [5, 5, 7] with counts
            // [2, 3] give {5: 5, 7: 1}.
            if (!dayData.taked)
            {
                Dictionary<int, int> rewardDict = new Dictionary<int, int>();
                for (int i = 0; i < dayData.rewardSid.Length; i++)
                {
                    int rewardSid = dayData.rewardSid[i];
                    int rewardCount = dayData.rewardCount != null && dayData.rewardCount.Length > i ? dayData.rewardCount[i] : 1;
                    if (!rewardDict.ContainsKey(rewardSid))
                    {
                        rewardDict.Add(rewardSid, 0);
                    }
                    rewardDict[rewardSid] += rewardCount;
                }
                return rewardDict;
            }
            return null;
        }
    }
}
