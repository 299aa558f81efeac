/*
 * Builds the BFloors table from the storage section of the app data. ParseData, reached through
 * UpdateData, keeps only items whose enabled value prints as "1" and whose type is "BFloors". It
 * maps each one by its numeric key to a BFloorsData filled by BuildingJsonParserHelper, and
 * GetData then looks entries up by that sid.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameDataModel
{
    /// <summary>
    /// Multi-floor building from an enabled "BFloors" storage item: construction steps, the floors
    /// filled with materials, then the golden phase's treasure every Time seconds.
    /// </summary>
    [Serializable]
    public class BFloorsData : UnitDataObj
    {
        public int Sid;
        public string Title;
        public int Time;
        public string Treasure;
        public DictInt_Int Price;
        public int CountOnMap;
        /// <summary>
        /// Read from the JSON key "level", not "requiredLevel".
        /// </summary>
        public int RequiredLevel;
        public List<int> MaterialSid;
        public DevelData Devel;
        public BFloorsLevelsData BFloorsLevels;
    }

    [Serializable]
    public class BFloorsDataCollection : SerializableDictionary<int, BFloorsData>
    {
    }

    public class BFloorsDataModel : BaseModel
    {
        [SerializeField]
        private BFloorsDataCollection bFloorsData;

        /// <summary>
        /// Logs on null data but still indexes it, so a missing table or an unknown sid throws.
        /// </summary>
        public BFloorsData GetData(int sid)
        {
            if (bFloorsData == null)
                Debug.LogError("Error");
            return bFloorsData[sid];
        }

        protected override void ParseData(LitJson.JsonData jsonData)
        {
            // Cleared first and set only after the loop, so if a parse step throws, the model
            // holds null rather than the previous table.
            bFloorsData = null;
            LitJson.JsonData storage = jsonData["storage"];
            var data = new BFloorsDataCollection();
            foreach (string key in storage.Keys)
            {
                LitJson.JsonData itemData = storage[key];
                if (itemData["enabled"].ToString() != "1" || itemData["type"].ToString() != "BFloors")
                    continue;

                var parser = new BuildingJsonParserHelper(itemData);
                // The storage key is both ID and Sid; int.Parse throws on a key that is not a
                // number, and Add throws when two keys such as "7" and "07" parse to the same int.
                data.Add(int.Parse(key), new BFloorsData()
                {
                    ID = int.Parse(key),
                    Sid = int.Parse(key),
                    Title = parser.GetStringFromJson("title"),
                    Time = parser.GetIntFromJson("time"),
                    Treasure = parser.GetStringFromJson("treasure"),
                    Price = parser.GetDictIntFromJson("price"),
                    CountOnMap = parser.GetIntFromJson("countOnMap"),
                    RequiredLevel = parser.GetIntFromJson("level"),
                    MaterialSid = parser.GetListIntFromJson("materials"),
                    Devel = parser.GetDevelFromJson(),
                    BFloorsLevels = parser.GetBFloorsLevelsDataFromJson()
                });
            }
            bFloorsData = data;
        }
    }
}
