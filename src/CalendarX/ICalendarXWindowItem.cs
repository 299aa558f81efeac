/*
 * Contract for one calendar window day cell: its day index, ItemState, reward view and reward
 * callback.
 */
using UnityEngine;


namespace CalendarX
{
    public interface ICalendarXWindowItem
    {
        int DayIndex { get; set; }

        void SetState(ItemState state);

        void SetRewardView(int[] sids, int[] counts);

        void OnGetRewardSetAction(System.Action<int> GetRewardAction);

    }
}
