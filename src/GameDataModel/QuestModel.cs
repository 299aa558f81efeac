/*
 * Holds quest definitions and a model that loads them from the "quests" section of a JSON document
 * and answers lookups by quest ID. ParseData hands that section to QuestDataJsonParser and stores
 * the array it returns, which the parser sorts by ID. It then renumbers the missions of one- and
 * two-mission quests. Every lookup scans that array linearly, so ParseData must have run first.
 */
using System.Collections.Generic; 
using UnityEngine;
using LitJson;
using System.Linq;

namespace GameDataModel
{
    [System.Serializable]
    public class QuestData 
    {
        /// <summary>
        /// One step of a quest; for quests with one or two missions, ResetMissionsID forces its ID
        /// to 1 or 2.
        /// </summary>
        [System.Serializable]
        public class MissionData
        {
            public int ID;
            public string title;
            public string description;
            public string mis_controller;
            public string mis_event;
            public int need;
            public int skip;
            public int no_skip;
            public int find;
            public int ontype;
            public int score;
            public List<int> target;
            public List<int> map;
            public List<SearchParameter> searchParameters;
        }
        
        [System.Serializable]
        public class RewardUnits
        {
            public int SID;
            public Vector2 positionInGrid;
        }

        public int ID;
        public int parentID;
        public string title;
        public string description;
        public int type;
        public int character;
        public int chapter;
        public string update;
        public int openLevel;//Доступно с уровня
        /// <summary>
        /// World IDs where the quest is available; QuestAvailableInWorld reads an empty list as
        /// every world.
        /// </summary>
        public List<int> dream;
        public List<int> target;
        public DictString_Int bonus;
        public List<MissionData> missions;
        public List<RewardUnits> rewardUnits;
        public int timeStart;
        public int timeEnd;

        /// <summary>
        /// Returns the first mission with the given ID, or null; missions must not be null here, as
        /// foreach would throw.
        /// </summary>
        public MissionData GetMission(int missionID)
        {
            foreach (MissionData mission in missions)
            {
                if (mission.ID == missionID)
                {
                    return mission;
                }
            }
            return null;
        }
    }
    [System.Serializable]
    public class QuestDataCollection : SerializableDictionary<int, QuestData> { }
    public class QuestDataModel : BaseModel
    {
        public QuestData[] _questData; 
        public QuestDataModel()
        { }
        
        public int GetCount()
        {
            return _questData.Length;
        }
        
        public bool Contains(int questID)
        {
            for (int i = 0; i < _questData.Length; i++)
            {
                if (questID == _questData[i].ID)
                {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Falls back to a fresh QuestData rather than null, so callers get a non-null object whose
        /// lists, such as missions and dream, are null.
        /// </summary>
        public QuestData GetQuest(int questID)
        {
            for (int i = 0; i < _questData.Length; i++)
            {
                if (questID == _questData[i].ID)
                {
                    return _questData[i];
                }
            }
            return new QuestData();
        }
        
        public List<QuestData.MissionData> GetMissions(int questID)
        {
            var quest = GetQuest(questID);
            return quest.missions;
        }

        /// <summary>
        /// For an unknown quest dream is null, so the NullReferenceException lands in the catch and
        /// the answer is false.
        /// </summary>
        public bool QuestAvailableInWorld(int questID, int worldID)
        {
            var quest = GetQuest(questID);
            try
            {
                if (quest.dream.Count == 0)
                {
                    return true;
                }
                return quest.dream.Contains(worldID);
            }
            catch
            {
                return false;
            }
        }

        protected override void ParseData(JsonData jsonData)
        {
            _questData = null;
            IQuestDataParser parser = new QuestDataJsonParser(jsonData["quests"]);
            _questData = parser.GetQuestData();
            ResetMissionsID();
        }

        /// <summary>
        /// The parser sorts missions by ID, so this keeps their order and only rewrites the
        /// numbers: IDs 3 and 7 become 1 and 2, and a lone mission 5 becomes 1. Quests with three
        /// or more missions keep their IDs.
        /// </summary>
        private void ResetMissionsID()
        {
            foreach(var quest in _questData)
            {
                if (quest.missions != null && quest.missions.Count > 0)
                {
                    if (quest.missions.Count == 1 && quest.missions[0].ID != 1)
                    {
                        quest.missions[0].ID = 1;
                    }

                    if (quest.missions.Count == 2)
                    {
                        if (quest.missions[0].ID != 1 || quest.missions[1].ID != 2)
                        {
                            quest.missions[0].ID = 1;
                            quest.missions[1].ID = 2;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Context-menu helper that logs the mission count of each quest that has missions.
        /// </summary>
        [ContextMenu("Test")]
        public void TestQuesData() 
        {
            foreach (var quest in _questData)
            {
                if (quest.missions != null && quest.missions.Count > 0)
                {
                    Debug.LogWarning(quest.ID + " . missionsCount / " + quest.missions.Count);
                }
            }
        }
    }
}
