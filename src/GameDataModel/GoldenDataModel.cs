/*
 * Holds golden-item settings parsed from the storage section of the JSON, keyed by numeric id.
 * ParseData hands jsonData["storage"] to GoldenDataParser and stores the collection it returns.
 * GetGolden, Contains and GetCount then read that collection.
 */
using LitJson;
using UnityEngine;

namespace GameDataModel
{
    [System.Serializable]
    public class GoldenData : UnitDataObj
    {
        public int Base;
        public int Experience;
        public int Level;
        public int Market;
        public string Preview;
        public DictInt_Int Price;
        public string Shake;
        public int SpeedUp;
        public int Time;
        public string Treasure;
        public string View;
        public int Visible;
        public int Capacity;
        public bool InfiniteCapacity;
        public bool Disappear;
        public int CountOnMap;
    }

    [System.Serializable]
    public class GoldenDataCollection : SerializableDictionary<int, GoldenData> { }

    public class GoldenDataModel : BaseModel
    {
        /// <summary>
        /// Stays null until ParseData runs, and is null again when the parser rejects the storage
        /// data.
        /// </summary>
        public GoldenDataCollection _goldenData;

        public int GetCount()
        {
            return _goldenData.Count;
        }

        public GoldenData GetGolden(int ID)
        {
            if (_goldenData == null)
            {
                Debug.LogError("Error");
            }

            // No key check happens here, unlike in Contains; call Contains first when the id may
            // be absent.
            return _goldenData[ID];
        }

        public bool Contains(int ID)
        {
            if (_goldenData.ContainsKey(ID))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        protected override void ParseData(JsonData jsonData)
        {
            // It is cleared first, so a parse that throws leaves null rather than the previous
            // data.
            _goldenData = null;
            GoldenDataParser parser = new GoldenDataParser(jsonData["storage"]);
            _goldenData = parser.GetGoldenData();
        }

        [ContextMenu("Test")]
        public void TestData()
        {
            // This is an editor context-menu check, and it expects id 289 to exist and its price
            // to hold key 27.
            GoldenData d = _goldenData[289];
            Debug.LogError(d.View);
            Debug.LogError(d.Price[27]);

            Debug.LogError("count " + GetCount());
        }
    }
}
