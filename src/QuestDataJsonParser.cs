/*
 * Turns the "quests" JSON object into a QuestData array sorted by ID. Each enabled quest is read
 * field by field through a QuestJsonParserHelper built over that quest's node. Its missions are
 * read through a fresh helper per mission and sorted by ID. GetSearchParameters reads a mission's
 * flist into SearchParameter items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using GameDataModel;

public class QuestDataJsonParser : IQuestDataParser
{
    /// <summary>
    /// Only these Android-named keys are read for timeStart and timeEnd.
    /// </summary>
    private const string TIME_START_KEY = "tstartAndroid";
    private const string TIME_END_KEY = "tendAndroid";
    private JsonData questsJsonData;

    public QuestDataJsonParser(JsonData jsonData)
    {
        questsJsonData = jsonData;
    }

    /// <summary>
    /// Returns null when the quests object is null, empty or has no entries; otherwise returns an
    /// array that is empty if no quest is enabled.
    /// </summary>
    public QuestData[] GetQuestData()
    {
        QuestData[] questData = new QuestData[0];
        QuestJsonParserHelper helper = new QuestJsonParserHelper(questsJsonData);
        if (!helper.isDataValid(questsJsonData))
        {
            return null;
        }

        foreach (string key in questsJsonData.Keys)
        {
            JsonData currentData = questsJsonData[key];
            helper = new QuestJsonParserHelper(currentData);
            // Only the exact text "1" enables a quest; any other value, such as "0" or "2", skips
            // it.
            var isEnable = currentData["enable"].ToString() == "1" ? true : false;
            if (!isEnable)
            {
                continue;
            }
            
            QuestData currentQuest = new QuestData();
            // The quest key becomes the ID, so a non-numeric key throws out of the whole parse.
            currentQuest.ID = int.Parse(key);
            currentQuest.title = helper.GetStringFromJson("title");
            currentQuest.description = helper.GetStringFromJson("description");
            currentQuest.parentID = helper.GetIntFromJson("parent");
            currentQuest.character = helper.GetIntFromJson("character");
            currentQuest.chapter = helper.GetIntFromJson("chapter");
            currentQuest.update = helper.GetStringFromJson("update");
            // dream and bonus take the quest node as an argument; the other fields read it through
            // the helper's own node.
            currentQuest.dream = helper.GetDreamFromJson(currentData, "dream");
            currentQuest.bonus = helper.GetBonusFromJson(currentData, "bonus");
            currentQuest.type = helper.GetIntFromJson("type");
            currentQuest.rewardUnits = helper.GetRewardUnits("rewardUnits");
            currentQuest.missions = new List<QuestData.MissionData>();
            currentQuest.openLevel = helper.GetIntFromJson("level");
            currentQuest.timeStart = helper.GetIntFromJson(TIME_START_KEY);
            currentQuest.timeEnd = helper.GetIntFromJson(TIME_END_KEY);

            JsonData missionsJsonObj = currentData["missions"];
            helper = new QuestJsonParserHelper(missionsJsonObj);
            // Each mission is compared with the one before it in key order, so only adjacent
            // duplicates are logged, and the duplicate is still added.
            int lastMissionID = -1;
            // When missions are null, empty or have no entries, the list stays empty rather than
            // null.
            if (helper.isDataValid(missionsJsonObj))
            {
                foreach (string missionKey in missionsJsonObj.Keys)
                {
                    QuestJsonParserHelper missionHelper = new QuestJsonParserHelper(missionsJsonObj[missionKey]);
                    QuestData.MissionData currentMission = new QuestData.MissionData();
                    currentMission.ID = missionHelper.GetIntFromJson("ID");
                        if (lastMissionID == currentMission.ID)
                        {
                          Debug.LogError("Check mission " + currentMission.ID + " in Quest " + currentQuest.ID);
                        }
                        lastMissionID = currentMission.ID;
                    currentMission.title = missionHelper.GetStringFromJson("title");
                    currentMission.description = missionHelper.GetStringFromJson("description");
                    currentMission.mis_controller = missionHelper.GetStringFromJson("controller");
                    currentMission.mis_event = missionHelper.GetStringFromJson("event");
                    currentMission.need = missionHelper.GetIntFromJson("need");
                    currentMission.skip = missionHelper.GetIntFromJson("skip");
                    currentMission.no_skip = missionHelper.GetIntFromJson("noskip");
                    currentMission.find = missionHelper.GetIntFromJson("find");
                    currentMission.ontype = missionHelper.GetIntFromJson("ontype");
                    currentMission.score = missionHelper.GetIntFromJson("score");
                    currentMission.target = missionHelper.GetListIntFromJson("target");
                    currentMission.map = missionHelper.GetListIntFromJson("map");
                    currentMission.searchParameters = GetSearchParameters(missionsJsonObj[missionKey]);
                    currentQuest.missions.Add(currentMission);
                }
                // Sorting puts missions in ID order, which ResetMissionsID in the model relies on
                // when renumbering.
                currentQuest.missions = currentQuest.missions.OrderBy(mis => mis.ID).ToList();
            } 
            else
            {
                // An empty mission list is expected for cartoon-hero and full-work quests, so only
                // other types warn.
                if (currentQuest.type != (int) QuestTypes.Quest_CartoonHeroes && currentQuest.type != (int) QuestTypes.Quest_FullWork)
                {
                    Debug.LogWarning("In quest " + key + " missions is null ");
                }
            }

            // The array grows by one per enabled quest; the final OrderBy sorts by numeric ID,
            // since key order may differ.
            Array.Resize(ref questData, questData.Length + 1);
            questData[questData.Length - 1] = currentQuest;
        }
        questData = questData.OrderBy(i => i.ID).ToArray();
        
        return questData;
    }

    /// <summary>
    /// flist holds parallel arrays f, obj and t, and index i yields condition f[i], target obj[i]
    /// and additional t[i]: f [2], obj [15] and t ["x"] give one parameter (2, 15, "x"). Returns an
    /// empty list without flist, and null when flist is null or an empty object.
    /// </summary>
    public List<SearchParameter> GetSearchParameters(JsonData currentData)
    {
        List<SearchParameter> arList = new List<SearchParameter>();
        SearchParameter searchParameter =  new SearchParameter(-1 , -1, string.Empty);
        if (currentData.Keys.Contains("flist"))
        {
            if (currentData["flist"] == null)
            {
                return null;
            }
            if (currentData["flist"].Keys.Count == 0)
            {
                return null;
            }
            // A parse failure or a shorter obj or t array is logged, and parameters already added
            // stay in the list.
            try
            {
                for (int i = 0; i < currentData["flist"]["f"].Count; i++)
                {
                    searchParameter.condition = int.Parse(currentData["flist"]["f"][i].ToString());
                    searchParameter.target = int.Parse(currentData["flist"]["obj"][i].ToString());
                    searchParameter.additional = currentData["flist"]["t"][i].ToString();
                    arList.Add(searchParameter);
                    searchParameter = new SearchParameter(-1, -1, string.Empty);
                }
            }
            catch
            {
                Debug.LogError("Something go wrong");
            }
        }
        searchParameter = null;
        return arList;
    }
}
