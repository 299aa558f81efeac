/*
 * Defines the data for Hfloors storage entries: price, time, treasure, title, level tiers and kick
 * tables. It also defines a model that stores these entries keyed by id. ParseData feeds the
 * storage section to HFloorsDataParser, and GetData then looks entries up in the stored
 * collection.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;

namespace GameDataModel
{
    [System.Serializable]
    public class HFloorsData : UnitDataObj
    {
        public int Sid;
        public int Type;
        public int Time;        
        public string Treasure;
        public DictInt_Int Price;        
        public int CountOnMap;
        public string Title;

        public HFloorsLevelsData HFloorsLevels;
        public HFloorsKicksData HFloorsKicks;
    }

    [System.Serializable]
    public class HFloorsLevelsData
    {
        public List<HFloorsLevels> HFloorsLevelsList;
    }

    [System.Serializable]
    public class HFloorsLevels
    {
        /// <summary>
        /// Each tier holds a count, an icon name and an item map.
        /// </summary>
        public int count;
        public string icon;
        public DictInt_Int items;
    }

    [System.Serializable]
    public class HFloorsKicksData
    {
        public List<HFloorsKicks> HFloorsKicksList;
    }

    [System.Serializable]
    public class HFloorsKicks
    {
        public int[] material;
        public int[] count;
        public int[] kicks;
        public int[] buy;
        public string[] bonus;
        public int[] order;
        public int[] limit;
    }

}

/// <summary>
/// Declared outside the namespace, so other code can use it without the GameDataModel prefix.
/// </summary>
[System.Serializable]
public class HFloorsDataCollection : SerializableDictionary<int, GameDataModel.HFloorsData> { }

namespace GameDataModel
{
    public class HFloorsDataModel : BaseModel
    {
        /// <summary>
        /// The field is private but carries SerializeField, so Unity still serializes it and shows
        /// the parsed data in the inspector.
        /// </summary>
        [SerializeField]
        private HFloorsDataCollection hFloorsData;

        public HFloorsData GetData(int ID)
        {
            if (hFloorsData == null)
            {
                Debug.LogError("Error");
            }

            // No key check happens here, so callers must pass an id the parser stored.
            return hFloorsData[ID];
        }

        protected override void ParseData(JsonData jsonData)
        {
            // It is cleared first, so a parse that throws leaves null rather than the previous
            // data.
            hFloorsData = null;
            HFloorsDataParser parser = new HFloorsDataParser(jsonData["storage"]);
            hFloorsData = parser.GetHFloorsData();
        }

        [ContextMenu("Test")]
        public void TestQuesData()
        {

            foreach (KeyValuePair<int, HFloorsData> s in hFloorsData)
            {
                Debug.LogWarning(s.Key);
            }
        }
    }
}
