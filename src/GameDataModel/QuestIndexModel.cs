/*
 * Index records mapping a controller ID to its events, each event listing quest IDs;
 * GetEventQuests returns one event's IDs, or null when no event matches.
 */
using UnityEngine;
using LitJson;
using System.Linq;

namespace GameDataModel
{
    [System.Serializable]
    public class QuestIndexData
    {
        public string controllerID;
        public QuestEventData[] eventsData;

        public int[] GetEventQuests(string _event)
        {
            // SingleOrDefault throws when two entries share the same event name.
            var itemId = eventsData.SingleOrDefault(ev => ev._event == _event);
            if (itemId != null)
            {
                return itemId.qIds;
            }
            return null;
        }
    }
    [System.Serializable]
    public class QuestEventData
    {
        public string _event;
        public int[] qIds;
    }
    [System.Serializable]
    public class QuestIndexDataCollection : SerializableDictionary<string, QuestIndexData> { }
}
