/*
 * Holds one parsed achievement, its Id and the missions built from its "missions" JSON object.
 * MissionData is the nested record for each mission.
 */
using System;
using System.Collections.Generic;

namespace GameDataModel
{
    [Serializable]
    public class AchievementsData
    {
        public int Id;

        public List<MissionData> missions;

        /// <summary>
        /// Returns the first mission, or null when the list is empty; a null list throws
        /// NullReferenceException.
        /// </summary>
        public MissionData GetMission()
        {
            foreach (var mission in missions)
            {
                return mission;
            }
            return null;
        }
    
        [Serializable]
        public class MissionData
        {

            public int Id;

            public int Sid;

            public int Count;

            public int AutoReport;
        
            public string Controller;
        
            public string Action;
        }
    }
}
