/*
 * Turns an achievements JSON object into a list of IngameAchievementData, one per top-level key
 * not flagged by "google", each with its missions list. A fresh helper is built for every node
 * read, since each helper searches only the node it was given: the root, then each achievement,
 * then its missions object, then each mission.
 */
using GameDataModel;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class IngameAchievementDataParser : MonoBehaviour
{
    private LitJson.JsonData achievementsJsonData;

    public IngameAchievementDataParser(LitJson.JsonData jsonData)
    {
        achievementsJsonData = jsonData;
    }

    public List<IngameAchievementData> GetAchievementData() // Formira se i proverava se lista svih razlicitih achivementa i poziva se za kreiranje liste misija achivementa
    {
        List<IngameAchievementData> achievementDataList = new List<IngameAchievementData>();

        var ingameAchievementJsonParserHelper = new IngameAchievementJsonParserHelper(achievementsJsonData);

        // An invalid root yields null instead of an empty list, so callers must handle both
        // results.
        if (!ingameAchievementJsonParserHelper.isDataValid(achievementsJsonData))
        {
            return null;
        }

        foreach (string key in achievementsJsonData.Keys)
        {
            LitJson.JsonData jsonData = achievementsJsonData[key];
            ingameAchievementJsonParserHelper = new IngameAchievementJsonParserHelper(jsonData);

            // Achievements with a nonzero "google" value are left out of the list entirely.
            if (ingameAchievementJsonParserHelper.GetIntFromJson("google") != 0) continue;

            // The JSON key is parsed as the achievement Id; a non-numeric key throws
            // FormatException.
            IngameAchievementData achievemeData = new IngameAchievementData()
            {
                Id = int.Parse(key),
                Sprite = ingameAchievementJsonParserHelper.GetStringFromJson("view"),
                Title = ingameAchievementJsonParserHelper.GetStringFromJson("title"),
                Description = ingameAchievementJsonParserHelper.GetStringFromJson("description"),
                Missions = new List<IngameAchievementData.MissionData>()
            };

            LitJson.JsonData missionData = jsonData["missions"];
            ingameAchievementJsonParserHelper = new IngameAchievementJsonParserHelper(missionData);


            // When the missions node fails validation the achievement is still added, with an
            // empty Missions list.
            if (ingameAchievementJsonParserHelper.isDataValid(missionData))
            {
                foreach (string missionKey in missionData.Keys)
                {
                    var missionJsonParserHelper = new IngameAchievementJsonParserHelper(missionData[missionKey]);
                    // Sid is the first ID of the target list, or 0 when that list is empty; need,
                    // event and score fill Count, Action and AutoReport.
                    IngameAchievementData.MissionData mData = new IngameAchievementData.MissionData()
                    {
                        Sid = missionJsonParserHelper.GetListIntFromJson("target").FirstOrDefault(),
                        Count = missionJsonParserHelper.GetIntFromJson("need"),
                        Controller = missionJsonParserHelper.GetStringFromJson("controller"),
                        Action = missionJsonParserHelper.GetStringFromJson("event"),
                        AutoReport = missionJsonParserHelper.GetIntFromJson("score"),
                        Bonus = missionJsonParserHelper.GetDictIntFromJson("bonus")
                    };

                    achievemeData.Missions.Add(mData);
                }
            }

            achievementDataList.Add(achievemeData);
        }

        return achievementDataList;
    }
}
