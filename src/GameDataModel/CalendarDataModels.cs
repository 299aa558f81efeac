using System;
using UnityEngine;

namespace GameDataModel
{
    /// <summary>
    /// One month of the gift calendar: Items maps each day to its single sid-to-count gift.
    /// </summary>
    [Serializable]
    public class CalendarData
    {
        public int ID;
        public DictInt_DictIntInt Items;
        public int Reward;
        public int Skip;
        public string Title;
    }

    [Serializable]
    public class CalendarDataCollection : SerializableDictionary<int, CalendarData>
    {
    }

    /// <summary>
    /// The months of the gift calendar, keyed 1 to 12, from the "calendar" section.
    /// </summary>
    public class CalendarDataModels : BaseModel
    {
        public CalendarDataCollection _calendarData;

        /// <summary>
        /// Logs on null data but still indexes it, so a missing table or an unknown month throws.
        /// </summary>
        public CalendarData GetCalendar(int month)
        {
            if (_calendarData == null)
                Debug.LogError("Error");
            return _calendarData[month];
        }

        protected override void ParseData(LitJson.JsonData jsonData)
        {
            _calendarData = null;
            var parser = new CalendarDataParser(jsonData["calendar"]);
            _calendarData = parser.GetCalendarData();
        }
    }
}
