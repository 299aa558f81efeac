/*
 * Defines material and lucky-bag records and a model that loads them, keyed by ID, from the JSON
 * "storage" node through MaterialsDataParser. GetMaterial logs and returns null for an unknown ID,
 * Contains answers membership, and an editor context-menu entry dumps one sample record.
 */
using System.Collections.Generic;
using GameDataModel;
using UnityEngine;
using System;

namespace GameDataModel
{

    [Serializable]
    public class MaterialsData
    {
        public int ID;
        public int Market;
        public int Enabled;
        public int New;
        public int Visible;
        public int Order;
        public string Preview;
        public string Backview;
        public string Title;
        public string Description;
        public DictInt_Int Price;
        public int Level;
        public int Cost;
        public int Experience;

        public int Mtype;
        public int Collection;
        public int IsLog;
        public int Free;
        public string Type;

        /// <summary>
        /// Filled only for type "Luckybag"; each dictionary is one entry of the JSON items array
        /// with integer keys and values, and the field stays null for plain materials.
        /// </summary>
        public List<DictInt_Int> LuckyBagItems;
        /// <summary>
        /// One entry per index of the JSON search.find array; empty when the material has no search
        /// block.
        /// </summary>
        public List<SearchParameter> SearchParameters;
    };

    [Serializable]
    public class MaterialsDataCollection : SerializableDictionary<int, MaterialsData>
    { }
}

namespace GameDataModel
{
    public class MaterialsDataModel : BaseModel
    {
        [SerializeField]
        private MaterialsDataCollection _materialsData;

        public int GetCount()
        {
            return _materialsData.Count;
        }

        public MaterialsData GetMaterial(int materialID)
        {
            if (_materialsData == null)
                Debug.LogError("Error");

            // Unknown IDs produce a log and a null result, so callers must check for null.
            if (!_materialsData.ContainsKey(materialID))
            {
                Debug.LogError("No material: " + materialID);
                return null;
            }

            return _materialsData[materialID];
        }
        public bool Contains(int materialID)
        {
            if (_materialsData.ContainsKey(materialID))
                return true;
            else
                return false;
        }

        protected override void ParseData(LitJson.JsonData jsonData)
        {
            _materialsData = null;
            MaterialsDataParser parser = new MaterialsDataParser(jsonData["storage"]);
            _materialsData = parser.GetMaterialsData();
        }

        [ContextMenu("Test")]
        public void TestQuesData()
        {
            // Editor check for the material under key 208; reading LuckyBagItems[0][6] requires
            // that record to be a lucky bag whose first entry has key 6.
            MaterialsData qdm = _materialsData[208];
            Debug.LogError(qdm.Title);
            Debug.LogError(qdm.Description);
            Debug.LogError(qdm.Mtype);
            Debug.LogError(qdm.LuckyBagItems[0][6]);
        }
    }
}
