/*
 * Holds the plants parsed from the root's "storage" section, keyed by integer ID, and offers
 * count, lookup, membership and key listing over them. Every member reads the dictionary directly,
 * so ParseData must first have run on valid storage data.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GameDataModel
{
    public class PlantDataModel : BaseModel
    {
        [SerializeField] private PlantDataCollection _plantData;

        public int GetCount()
        {
            return _plantData.Count;
        }

        public PlantData GetPlant(int plantID)
        {
            if (_plantData == null)
                Debug.LogError("Error");

            return _plantData[plantID];
        }
        public bool Contains(int plantID)
        {
            if (_plantData.ContainsKey(plantID))
            {
                return true;
            }
            return false;
        }

        public List<int> GetKeys()
        {
            // ToList builds a new list, so callers can change it without touching the dictionary.
            return _plantData.Keys.ToList();
        }

        protected override void ParseData(LitJson.JsonData jsonData)
        {
            _plantData = null;
            PlantDataParser dataPlantParser = new PlantDataParser(jsonData["storage"]);
            
            _plantData = dataPlantParser.GetPlantData();
        }

        [ContextMenu("Test")]
        public void TestQuesData()
        {                 
            // Editor test that reads plant 83 and logs its level and output count.
            PlantData mn = _plantData[83];       
            Debug.LogError(mn.Level);
            Debug.LogError(mn.Outs.Count);
            Debug.LogError("count " + GetCount());
        }
    }
}
