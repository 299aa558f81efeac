/*
 * Lays out the calendar window: each item slot i is bound to save day i and given the claim
 * callback and reward view. Each slot's state is computed from its taken flag, the current day and
 * whether the final reward is unlocked. Clicks go through the controller's callback and, on
 * success, mark the item taken.
 */
using System.Linq;
using UnityEngine;
using System;

namespace CalendarX
{
    public class CalendarXWindowView : MonoBehaviour
    {
        [SerializeField] private GameObject[] calendarItems;
        [SerializeField] UILabel title;
        [SerializeField] UILabel description;

        private ICalendarXWindowItem[] items;
        private Func<int,bool> getRewardAction;
        private bool isInitialized;

        private void Start()
        {
            title.text = Lang.localeDictionary["flash:1543919270755"];
            description.text = Lang.localeDictionary["flash:1543942086879"];
        }

        public void OpenWindow(CalendarXSaveData calendarData, Func<int, bool> GetRewardAction, int currentDay, bool canGetLastReward)
        {
            getRewardAction = GetRewardAction;
            InitializeItems(calendarData, currentDay, canGetLastReward);
        }

        private void InitializeItems(CalendarXSaveData calendarData, int currentDay, bool canGetLastReward)
        {
            // The items cache is built only on the first call; later calls reuse it and only
            // refresh the slots.
            if (!isInitialized)
                items = new ICalendarXWindowItem[calendarItems.Length];

            for (int i = 0; i < calendarItems.Length; i++)
            {
                // The last slot is treated as the final reward regardless of its day Index; Days
                // must hold at least as many entries as calendarItems.
                bool isLast = i == calendarItems.Length - 1;
                ICalendarXWindowItem item = calendarItems[i].GetComponent<ICalendarXWindowItem>();

                CalendarXDayData dayData = calendarData.Days[i];
                item.DayIndex = dayData.Index;

                item.OnGetRewardSetAction(OnGetRewardButtonClick);
                item.SetRewardView(dayData.rewardSid, dayData.rewardCount);
                ItemState itemState = GetItemState(dayData, currentDay, isLast, canGetLastReward);
                item.SetState(itemState);
                if (!isInitialized)
                    items[i] = item;
            }
            isInitialized = true;
        }

        /// <summary>
        /// Order matters. Taken wins first; then the final item is available once all others are
        /// taken; then today's day is available. After that, past days are lost and future days are
        /// open or unknown. With currentDay 3, an untaken day 1 is lose, and day 5 with open set is
        /// open.
        /// </summary>
        private ItemState GetItemState(CalendarXDayData dayData, int currentDay, bool isLast, bool canGetLast)
        {
            if (dayData.taked)
                return ItemState.taked;
            else
            {
                if (isLast)//last day
                {
                    if (canGetLast)
                        return ItemState.available;
                }
                if (dayData.Index == currentDay)
                {
                    if (isLast)
                    {
                        if (canGetLast)
                            return ItemState.available;
                    }
                    else
                        return ItemState.available;
                }
                if (currentDay > dayData.Index)
                    return ItemState.lose;
                else
                {
                    return dayData.open ? ItemState.open : ItemState.unknown;
                }
            }
        }
         
        private void OnGetRewardButtonClick(int dayIndex)
        {
            if (getRewardAction == null)
                return;
            bool canGetGift = getRewardAction.Invoke(dayIndex);
            if (canGetGift)
                items[dayIndex].SetState(ItemState.taked);
        }
    }
}
