/*
 * Builds one QuestIndexData per top-level controller key, each holding one QuestEventData per
 * event key, filled by QuestIndexJsonParserHelper.GetItems. Returns null when the JSON is null,
 * empty or has no entries.
 */
using LitJson;
using UnityEngine;
using GameDataModel;

public class QuestIndexDataParser
{
    private JsonData qiJsonData;

    public QuestIndexDataParser(JsonData jsonData)
    {
        qiJsonData = jsonData;
    }

    public QuestIndexData[] GetQuestIndexData()
    {
        // The array is sized from the top-level count before validation, then one slot per
        // controller is filled in key order.
        var indexData = new QuestIndexData[qiJsonData.Count];
        var helper = new QuestIndexJsonParserHelper(qiJsonData);
        
        if (!helper.isDataValid(qiJsonData))
        {
            return null;
        }

        int currentIndex = 0;
        foreach (string controllerID in qiJsonData.Keys)
        {
            var controllerData = qiJsonData[controllerID];
            var controller = new QuestIndexData
            {
                controllerID = controllerID,
                eventsData = new QuestEventData[controllerData.Count]
            };
            
            int eventIndex = 0;
            foreach (string eventID in controllerData.Keys)
            {
                helper = new QuestIndexJsonParserHelper(controllerData);
                controller.eventsData[eventIndex] = helper.GetItems(eventID);
                eventIndex++;
            }
            indexData[currentIndex] = controller;
            currentIndex++;
        }

        return indexData;
    }
}
