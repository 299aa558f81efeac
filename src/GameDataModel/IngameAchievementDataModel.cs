/*
 * Holds achievement definitions parsed from the ach section, each with its list of missions.
 * GetData looks an achievement up by its position in the list, not by its Id field.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;

namespace GameDataModel
{
    [System.Serializable]
    public class IngameAchievementData
    {
        public int Id;
        public string Sprite;
        public string Title;
        public string Description;
        public List<MissionData> Missions;

        [System.Serializable]
        public class MissionData
        {
            public int Id;
            public int Sid;
            public int Count;
            public int AutoReport;
            public string Controller;
            public string Action;
            public DictInt_Int Bonus;
        }

        public MissionData GetMission()
        {
            // Returns only the first mission, or null when the list is empty; if Missions is null,
            // the foreach throws.
            foreach (MissionData item in Missions)
            {
                return item;
            }

            return null;
        }
    }

    [System.Serializable]
    public class IngameAchievementDataModel : BaseModel
    {
        public List<IngameAchievementData> ingameAchievementData;

        public IngameAchievementData GetData(int ID)
        {
            if (ingameAchievementData == null)
            {
                Debug.LogError("Error");
            }

            // ID is a zero-based position in the list; an index out of range throws
            // ArgumentOutOfRangeException.
            return ingameAchievementData[ID];
        }

        protected override void ParseData(JsonData jsonData)
        {
            // Unlike the other models, the field is not cleared first, so a parse that throws
            // keeps the earlier list.
            IngameAchievementDataParser parser = new IngameAchievementDataParser(jsonData["ach"]);
            ingameAchievementData = parser.GetAchievementData();
        }
    }
}
