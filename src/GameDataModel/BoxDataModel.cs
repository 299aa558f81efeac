using System;
using UnityEngine;

namespace GameDataModel
{
    /// <summary>
    /// Reward box from an enabled "Box" storage item; opening it generates its treasure.
    /// </summary>
    [Serializable]
    public class BoxData : UnitDataObj
    {
        public string Treasure;
    }

    [Serializable]
    public class BoxDataCollection : SerializableDictionary<int, BoxData>
    {
    }

    public class BoxDataModel : BaseModel
    {
        [SerializeField]
        private BoxDataCollection _boxData;

        /// <summary>
        /// Logs on null data but still indexes it, so a missing table or an unknown sid throws.
        /// </summary>
        public BoxData GetBox(int sid)
        {
            if (_boxData == null)
                Debug.LogError("Error");
            return _boxData[sid];
        }

        protected override void ParseData(LitJson.JsonData jsonData)
        {
            _boxData = null;
            LitJson.JsonData storage = jsonData["storage"];
            var data = new BoxDataCollection();
            foreach (string key in storage.Keys)
            {
                LitJson.JsonData itemData = storage[key];
                if (itemData["enabled"].ToString() != "1" || itemData["type"].ToString() != "Box")
                    continue;

                var parser = new BuildingJsonParserHelper(itemData);
                data.Add(int.Parse(key), new BoxData()
                {
                    ID = int.Parse(key),
                    Treasure = parser.GetStringFromJson("treasure")
                });
            }
            _boxData = data;
        }
    }
}
