/*
 * Helper over one controller's node that turns an event's entries into an array of quest IDs.
 */
using GameDataModel;

public class QuestIndexJsonParserHelper : JsonParserHelper
{
    public QuestIndexJsonParserHelper(LitJson.JsonData dataToSearch)
    {
        this.dataToSearch = dataToSearch;
    }
    
    /// <summary>
    /// Values are parsed in key order and the keys are ignored, so {"a": "5", "b": "9"} gives [5,
    /// 9]; a non-integer value throws.
    /// </summary>
    public QuestEventData GetItems(string _event)
    {
        var eventId = _event;
        var retData = new QuestEventData
        {
            _event = eventId,
            qIds = new int[dataToSearch[eventId].Count]
        };

        var currentIndex = 0;
        foreach (string questIndexID in dataToSearch[eventId].Keys)
        {
            var currentValue = int.Parse(dataToSearch[eventId][questIndexID].ToString());
            retData.qIds[currentIndex] = currentValue;
            currentIndex++;
        }
        return retData;
    }
}
