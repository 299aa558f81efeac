/*
 * Keeps travel entries keyed by sid, rebuilt from the storage node by TravelDataParser whenever
 * ParseData runs.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace GameDataModel
{
    public class TravelDataModel : BaseModel
    {
        [SerializeField]
        private TravelDataCollection travelData;

        public TravelData GetTravel(int id)
        {
            if (travelData == null)
            {
                Debug.LogError("Error");
            }

            return travelData[id];
        }

        public bool Contains(int id)
        {
            if (travelData.ContainsKey(id))
            {
                return true;
            }

            return false;
        }

        protected override void ParseData(JsonData jsonData)
        {
            // Cleared before parsing, so the old entries are not kept if the parser throws.
            // GetTravelData can also return null when its validation fails.
            travelData = null;
            TravelDataParser urd = new TravelDataParser(jsonData["storage"]);
            travelData = urd.GetTravelData();
        }

        /// <summary>
        /// Editor context-menu action that logs every loaded key as a warning.
        /// </summary>
        [ContextMenu("Test")]
        public void TestQuesData()
        {
            foreach (KeyValuePair<int, TravelData> data in travelData)
                Debug.LogWarning(data.Key);
        }
    }
}
