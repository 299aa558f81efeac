/*
 * Keeps enabled tribute entries keyed by ID, rebuilt from the storage node by TributeDataParser.
 * Lookups index the collection directly.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace GameDataModel
{
    public class TributeDataModel : BaseModel
    {
        [SerializeField]
        private TributeDataCollection _TributeData;

        public int GetCount()
        {
            return _TributeData.Count;
        }
        public TributeData GetTribute(int TributeID)
        {
            if (_TributeData == null)
            {
                Debug.LogError("Error");
            }

            return _TributeData[TributeID];
        }

        /// <summary>
        /// Key test only; it reads no entry data.
        /// </summary>
        public bool Contains(int TributeID)
        {
            if (_TributeData.ContainsKey(TributeID))
            {
                return true;
            }

            return false;
        }

        protected override void ParseData(JsonData jsonData)
        {
            // Reset before parsing. The field stays null when the parser's validation fails.
            _TributeData = null;
            TributeDataParser urd = new TributeDataParser(jsonData["storage"]);
            _TributeData = urd.GetTributeData();
        }

        /// <summary>
        /// Editor action that logs each loaded tribute ID as a warning.
        /// </summary>
        [ContextMenu("Test")]
        public void TestQuesData()
        {
            foreach (KeyValuePair<int, TributeData> data in _TributeData)
                Debug.LogWarning(data.Key);
        }

    }
}
