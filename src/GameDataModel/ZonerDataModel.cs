/*
 * Keeps enabled zoner entries keyed by ID, rebuilt from the storage node by ZonerDataParser.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace GameDataModel
{
    public class ZonerDataModel : BaseModel
    {
        public ZonerDataCollection _ZonerData;

        public int GetCount()
        {
            return _ZonerData.Count;
        }
        public ZonerData GetZoner(int ID)
        {
            if (_ZonerData == null)
            {
                Debug.LogError("Error");
            }

            return _ZonerData[ID];
        }

        protected override void ParseData(JsonData jsonData)
        {
            // Reset before parsing. The field stays null when the parser's validation fails.
            _ZonerData = null;
            ZonerDataParser uad = new ZonerDataParser(jsonData["storage"]);
            _ZonerData = uad.GetZonerData();
        }

        /// <summary>
        /// Editor action that logs each zoner ID with its Time as a warning.
        /// </summary>
        [ContextMenu("Test")]
        public void TestData()
        {
            foreach (KeyValuePair<int, ZonerData> data in _ZonerData)
                Debug.LogWarning(data.Key + " " + data.Value.Time);
        }

    }
}
