/*
 * Turns the achievements JSON object into a list of AchievementsData, one per top-level key whose
 * "google" field reads 1. Each kept entry's key becomes its Id, and each child of its "missions"
 * object becomes a MissionData filled from "target", "need", "controller", "event" and "score".
 * The helper's lookups take only a field name, so a new AchievementsJsonParserHelper is built
 * around each node before it is read.
 */
using GameDataModel;
using LitJson;
using System;
using System.Collections.Generic;
using System.Linq;

public class AchievementsDataParser
{
    private JsonData achievementsJsonData;

    public AchievementsDataParser(JsonData jsonData)
    {
        achievementsJsonData = jsonData;
    }

    public List<AchievementsData> GetAchievementData()
    {
        List<AchievementsData> resultDataSet = new List<AchievementsData>();
        AchievementsJsonParserHelper parserHelper = new AchievementsJsonParserHelper(achievementsJsonData);

        // Returns null, not an empty list, when the root node fails the validity check.
        if (!parserHelper.isDataValid(achievementsJsonData))
            return null;

        foreach (var key in achievementsJsonData.Keys)
        {
            var miniJasonData = achievementsJsonData[key];
            parserHelper = new AchievementsJsonParserHelper(miniJasonData);

            AchievementsData achievementsData = new AchievementsData();
            achievementsData.Id = int.Parse(key);

            // Entries whose google value is not 1 are skipped, and the Id parsed just above is
            // dropped with them.
            int isGoogle = parserHelper.GetIntFromJson("google");
            if (isGoogle != 1)
                continue;

            achievementsData.missions = new List<AchievementsData.MissionData>();
            var achMissionsJsonData = miniJasonData["missions"];
            parserHelper = new AchievementsJsonParserHelper(achMissionsJsonData);

            // When the missions node fails the check, the achievement is still added with an empty
            // missions list.
            if (parserHelper.isDataValid(achMissionsJsonData))
                foreach (var mission in achMissionsJsonData.Keys)
                {
                    var target = new AchievementsJsonParserHelper(achMissionsJsonData[mission]);
                    AchievementsData.MissionData missionData = new AchievementsData.MissionData();

                    // Only the first integer of the target list is kept, and FirstOrDefault gives
                    // 0 for an empty list.
                    missionData.Sid = target.GetListIntFromJson("target").FirstOrDefault();
                    missionData.Count = target.GetIntFromJson("need");
                    missionData.Controller = target.GetStringFromJson("controller");
                    missionData.Action = target.GetStringFromJson("event");
                    missionData.AutoReport = target.GetIntFromJson("score");

                    achievementsData.missions.Add(missionData);
                }

            resultDataSet.Add(achievementsData);
        }

        return resultDataSet;
    }
}
