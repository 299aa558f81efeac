/*
 * Describes hut settings and keeps the parsed huts keyed by id. HutData carries devel data, maps
 * of time and energy for each level, and a list of improve stages, where each stage is a map of
 * requirements. HutDataModel parses the storage section through HutDataParser. It guards id
 * lookups with HaveErrors, which logs the problem and makes GetHut return null.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using CustomLogger;

namespace GameDataModel
{
    [System.Serializable]
    public class HutData : UnitDataObj
    {
        public int Base;
        public int Level;
        public string Treasure;
        public string Shake;
        public string Type;
        public int Visible;
        public int CountOnMap;

        public DevelData Devel;
        public DictInt_Int Price;
        public DictInt_Int LevelEnergy;
        public DictInt_Int LevelTime;
        public List<DictInt_Int> Improve;

        public Dictionary<int, int> GetImproveRequire(int stage) //req! not in develop json
        {
            // A new dictionary is returned, so callers can change it without altering Improve.
            Dictionary<int, int> resultImproveReq = new Dictionary<int, int>();
            // Stages are zero-based: with 3 stages, a stage of 3 or more logs an error and gives
            // an empty map.
            if (Improve.Count <= stage)
            {
                DebugLogger.Error(this,"Current stage in improve not found!");
                return resultImproveReq;
            }
            foreach (KeyValuePair<int,int> deals in Improve[stage])
            {
                resultImproveReq.Add(deals.Key,deals.Value);
            }
            return resultImproveReq;
        }

        /// <summary>
        /// For huts from HutDataParser this is 0 when the entry had no improve section, because the
        /// parser stores an empty list then.
        /// </summary>
        public int GetStagesCount()
        {
            return Improve.Count;
        }
    }

    [System.Serializable]
    public class HutDataCollection : SerializableDictionary<int, HutData> { }

    public class HutDataModel : BaseModel
    {
        public HutDataCollection HutData;

        /// <summary>
        /// Return count of types
        /// </summary>
        public int GetCount()
        {
            return HutData.Count;
        }

        public HutData GetHut(int ID)
        {
            // Gives null instead of throwing when the data is missing or the id is unknown; both
            // cases are logged.
            return HaveErrors(ID)?null: HutData[ID];
        }

        private bool HaveErrors(int SID)
        {
            if (HutData == null)
            {
                DebugLogger.Error(this,"Hut data is null!");
                return true;
            }

            if (HutData.Keys.Contains(SID))
                return false;
            DebugLogger.Error(this, "Current SID not found in HutData keys! "+SID);
            return true;
        }

        protected override void ParseData(JsonData jsonData)
        {
            // It is cleared first, so a parse that throws leaves null rather than the previous
            // data.
            HutData = null;
            HutDataParser parser = new HutDataParser(jsonData["storage"]);
            HutData = parser.GetWigwamData();
        }

        [ContextMenu("Test")]
        public void TestData()
        {
            foreach (KeyValuePair<int,HutData> s in HutData)
            {
                Debug.LogWarning("data " + s.Value.ID);
            }
        }
    }
}
