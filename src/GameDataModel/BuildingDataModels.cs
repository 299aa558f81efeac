/*
 * Builds the table of Building and Builder items from the storage section of the app data. Both
 * types share one BuildingData shape and one dictionary keyed by the numeric storage key.
 * ParseData fills it when UpdateData runs, and Contains and GetBuilding read it.
 */
using System;
using UnityEngine;

namespace GameDataModel
{
    /// <summary>
    /// One production building or builder from an enabled "Building" or "Builder" storage item.
    /// </summary>
    [Serializable]
    public class BuildingData : UnitDataObj
    {
        public DevelData Devel;
        public string Treasure;
        public int Start;
        public bool ADskip;
    }

    [Serializable]
    public class BuildingDataCollection : SerializableDictionary<int, BuildingData>
    {
    }

    public class BuildingDataModels : BaseModel
    {
        [SerializeField]
        private BuildingDataCollection _buildingData;

        /// <summary>
        /// Lets callers test a sid first, since GetBuilding throws on an unknown one.
        /// </summary>
        public bool Contains(int sid)
        {
            return _buildingData.ContainsKey(sid);
        }

        /// <summary>
        /// Logs on null data but still indexes it, so a missing table or an unknown sid throws.
        /// </summary>
        public BuildingData GetBuilding(int sid)
        {
            if (_buildingData == null)
                Debug.LogError("Error");
            return _buildingData[sid];
        }

        protected override void ParseData(LitJson.JsonData jsonData)
        {
            // Set to null before parsing and assigned only at the end, so a parse that throws
            // leaves null rather than the old table.
            _buildingData = null;
            LitJson.JsonData storage = jsonData["storage"];
            var buildingData = new BuildingDataCollection();
            foreach (string key in storage.Keys)
            {
                LitJson.JsonData itemData = storage[key];
                if (itemData["enabled"].ToString() != "1" || (itemData["type"].ToString() != "Building" && itemData["type"].ToString() != "Builder"))
                    continue;

                var parser = new BuildingJsonParserHelper(itemData);
                // Start comes from "start" and ADskip from the lowercase key "adskip"; a storage
                // key that is not a number makes int.Parse throw.
                buildingData.Add(int.Parse(key), new BuildingData()
                {
                    ID = int.Parse(key),
                    Devel = parser.GetDevelFromJson(),
                    Treasure = parser.GetStringFromJson("treasure"),
                    Start = parser.GetIntFromJson("start"),
                    ADskip = parser.GetBoolFromJson("adskip")
                });
            }
            _buildingData = buildingData;
        }
    }
}
