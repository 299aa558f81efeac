/*
 * Defines land records, including a shop table of nested integer dictionaries, and a model that
 * loads them by ID from the JSON "storage" node via LandsDataParser, exposing count and lookup.
 */
using System.Collections.Generic;
using GameDataModel;
using UnityEngine;
using System;

namespace GameDataModel
{

    [Serializable]
    public class LandsData
    {
        public int ID;
        public List<int> Cookie;
        public string Description;
        public string Preview;
        public List<int> Techno;
        public string Title;
        public string Treasure;
        public string View;
        public int Visible;
        public int Ttechno;
        /// <summary>
        /// Each outer key maps to the inner keys that were flagged "1" in the entry's JSON shop
        /// object; LandsJsonParserHelper.GetShop builds it.
        /// </summary>
        public DictInt_DictIntInt Shop;
    }

    [Serializable]
    public class LandsDataCollection : SerializableDictionary<int, LandsData>
    { }
}


namespace GameDataModel
{
    public class LandsDataModel : BaseModel
    {
        public LandsDataCollection _lData;
        public int GetCount()
        {
            return _lData.Count;
        }
        public LandsData GetLand(int ID)
        {
            if (_lData == null)
                Debug.LogError("Error");
            return _lData[ID];
        }

        protected override void ParseData(LitJson.JsonData jsonData)
        {
            _lData = null;
            LandsDataParser parser = new LandsDataParser(jsonData["storage"]);
            _lData = parser.GetLandsData();
        }
        [ContextMenu("Test")]
        public void TestQuesData()
        {
            // Editor check: logs the shop's outer keys for the land stored under key 150, which
            // must be present for this to run.
            LandsData qdm = _lData[150];
            foreach (KeyValuePair<int, DictInt_Int> q in qdm.Shop)
            {
                Debug.LogWarning(q.Key);
            }
        }
    }
}
