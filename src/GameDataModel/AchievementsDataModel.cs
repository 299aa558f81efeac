/*
 * Fills achievementsData from the "ach" node of the JSON it is given and serves entries by their
 * position in the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameDataModel;
using LitJson;

namespace GameDataModel
{
    [Serializable]
    public class AchievementsDataModel : BaseModel
    {
        public List<AchievementsData> achievementsData;


        /// <summary>
        /// ID is a zero-based position in the list, not the achievement Id. A null or empty list
        /// gives null, and a position past the end throws.
        /// </summary>
        public AchievementsData GetData(int ID)
        {
            if (achievementsData != null && achievementsData.Count > 0)
                return achievementsData[ID];
            else
                return null;
        }

        protected override void ParseData(JsonData jsonData)
        {
            AchievementsDataParser parser = new AchievementsDataParser(jsonData["ach"]);
            achievementsData = parser.GetAchievementData();
        }
    }
}
