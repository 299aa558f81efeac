/*
 * Maps each item ID to the list of storage IDs that produce it. ParseData hands the full JSON it
 * receives to MaterialProductorDataParser, because production is gathered from the storage,
 * crafting and treasures nodes together.
 */
using System.Collections.Generic;
using GameDataModel;
using UnityEngine;
using System;

namespace GameDataModel
{
    [Serializable]
    public class MaterialProductorsData
    {
        public int ID;
        public List<int> Productors;
    };

    [Serializable]
    public class MaterialProductorsDataCollection : SerializableDictionary<int, MaterialProductorsData>
    { }
}


namespace GameDataModel
{
    public class MaterialProductorsDataModels : BaseModel
    {
        /// <summary>
        /// Private without SerializeField, so Unity does not serialize it; it holds data only after
        /// ParseData has run.
        /// </summary>
        private MaterialProductorsDataCollection _materialData;
        /// <summary>
        /// Item ID looked up by TestData, which logs its first producer.
        /// </summary>
        public int testSid;
        public int GetCount()
        {
            return _materialData.Count;
        }

        public MaterialProductorsData GetMaterialProductors(int ID)
        {
            if (_materialData == null)
                Debug.LogError("Error");
            return _materialData[ID];
        }
        public bool Contains(int materialID)
        {
            if (_materialData.ContainsKey(materialID))
                return true;
            else
                return false;
        }

        protected override void ParseData(LitJson.JsonData jsonData)
        {
            _materialData = null;
            MaterialProductorDataParser parser = new MaterialProductorDataParser(jsonData);
            _materialData = parser.GetMaterialProductorData();
        }

        [ContextMenu("Test")]
        public void TestData()
        {
            MaterialProductorsData qdm = _materialData[testSid];
            Debug.LogError("productor " + qdm.Productors[0]);
        }
    }
}
