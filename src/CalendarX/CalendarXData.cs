/*
 * Holds calendar day entries as a ScriptableObject whose UpdateObject does nothing, and lets a
 * single day be copied through Clone.
 */
using GameDataModel; // можно размещать в любой папке, не обязательно в GameDataModel
using UnityEngine;

namespace CalendarX
{
    [System.Serializable]
    public class CalendarXData : ScriptableObject, IUpdatebleScriptableObject
    {
        public CalendarXDayData[] Days;

        public void UpdateObject()
        {
        }
    }

    [System.Serializable]
    public class CalendarXDayData
    {
        public bool open;
        public int Index;
        public bool taked;

        public int[] rewardSid; // Пресет
        public int[] rewardCount;

        /// <summary>
        /// Copies the flags and index and gives the copy its own arrays, so changing elements of
        /// the clone's arrays leaves this day intact. If either array is null, the call throws
        /// NullReferenceException.
        /// </summary>
        public CalendarXDayData Clone()
        {
            CalendarXDayData call = new CalendarXDayData()
            {
                open = this.open,
                Index = this.Index,
                taked = this.taked,
                rewardSid = this.rewardSid.Clone() as int[],
                rewardCount = this.rewardCount.Clone() as int[],
            };

            return call;
        }
    }
}
