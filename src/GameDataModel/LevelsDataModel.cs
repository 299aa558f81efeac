/*
 * Defines per-level records (experience, bonus, energy limit, jam) and a model that loads them
 * from the JSON "levels" node, keyed by level number, with count and lookup accessors.
 */
using System.Collections.Generic;
using GameDataModel;
using UnityEngine;

namespace GameDataModel
{
    [System.Serializable]
    public class LevelsData
    {
        public int Level;
        public int Experience;
        public DictInt_Int Bonus;
        public int EnergyLimit;
        public int Jam;
    }

    [System.Serializable]
    public class LevelsDataCollection : SerializableDictionary<int, LevelsData>
    { }
}


namespace GameDataModel
{
    public class LevelsDataModels : BaseModel
    {
        public LevelsDataCollection _levelsData; 
        public int GetCount()
        {
            return _levelsData.Count;
        }
        /// <summary>
        /// ID here is the level number, since LevelsDataParser uses each JSON key both as Level and
        /// as dictionary key.
        /// </summary>
        public LevelsData GetLevel(int ID)
        {
			if(_levelsData == null)
                Debug.LogError("Error");
            return _levelsData[ID];
        }

        protected override void ParseData(LitJson.JsonData jsonData)
        {
            _levelsData = null;

            // Unlike the other models this reads the "levels" node rather than "storage".
            LevelsDataParser parser = new LevelsDataParser(jsonData["levels"]);
            _levelsData = parser.GetLevelsData();
        }

        [ContextMenu("Test")]
        public void TestData()
        {
            foreach (KeyValuePair<int, LevelsData> qd in _levelsData)
            {
                Debug.LogError(" level " + qd.Value.Level + " " + qd.Value.Experience);
            }
        }


    }
}
