/*
 * Keeps one EventModel per AdvertisingType on a single shared instance and reports whether an
 * event is running by checking its begin and end times against the current Unix time on every
 * query. AddEvent stores or replaces the model for a type. EventIsStarted looks the model up,
 * refreshes its IsStarted flag through UpdateStarted and returns that flag, or false when the type
 * has no model.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Advertising
{
    public class AdvertisingEvents
    {
        /// <summary>
        /// Built once in the static constructor, so Instance never returns null.
        /// </summary>
        private static readonly AdvertisingEvents instance;
        private Dictionary<AdvertisingType, EventModel> events;

        static AdvertisingEvents()
        {
            instance = new AdvertisingEvents();
        }

        private AdvertisingEvents()
        {
        }

        public static AdvertisingEvents Instance => instance;

        public void AddEvent(EventModel model, AdvertisingType type)
        {
            events ??= new Dictionary<AdvertisingType, EventModel>();

            // A second call for the same type overwrites the earlier model.
            if (!events.ContainsKey(type))
            {
                events.Add(type, model);
            }
            else
            {
                events[type] = model;
            }
        }

        private EventModel GetEventInfo(AdvertisingType type)
        {
            EventModel eventInfo = null;
            events ??= new Dictionary<AdvertisingType, EventModel>();

            if (events.ContainsKey(type))
            {
                eventInfo = events[type];
            }

            return eventInfo;
        }

        /// <summary>
        /// Both comparisons are strict. With DataBegin 100 and DataEnded 200, a time of 150 sets
        /// true and 250 sets false. A time of 100, or any time before the begin, leaves IsStarted
        /// as it was.
        /// </summary>
        static void UpdateStarted(EventModel model)
        {
            if (model == null)
            {
                return;
            }

            int nowTime = UnixTime.instance.GetNowTime();
            int timeLeft = model.DataBegin - nowTime;

            if (timeLeft < 0)
            {
                model.IsStarted = true;
            }

            timeLeft = model.DataEnded - nowTime;

            if (timeLeft < 0)
            {
                model.IsStarted = false;
            }
        }

        public bool EventIsStarted(AdvertisingType type)
        {
            bool isStarted = false;
            EventModel eventInfo = GetEventInfo(type);

            if (eventInfo != null)
            {
                UpdateStarted(eventInfo);
                isStarted = eventInfo.IsStarted;
            }

            return isStarted;
        }
    }

    public class EventModel
    {
        public bool IsStarted = false;
        public int DataBegin = 0;
        public int DataEnded = 0;
    }
}
