/*
 * Keeps single decoration records keyed by ID. SingledecorDataParser builds them from the
 * "storage" JSON section, admitting only enabled "Singledecor" and "Fair" entries. Each record
 * carries its devel data, a price map, a count on the map and whether it is removed after
 * upgrading.
 */
using GameDataModel;
using LitJson;
using System;
using System.Linq;
using UnityEngine;
/// <summary>
/// This type is declared outside the namespace, and the using GameDataModel directive above is what
/// lets it name SingledecorData.
/// </summary>
[Serializable]
public class SingledecorDataCollection : SerializableDictionary<int, SingledecorData>
{
}

namespace GameDataModel
{
    [Serializable]
    public class SingledecorData : UnitDataObj
    {
        public DevelData Devel;
        public int Level;
        public DictInt_Int Price;
        public int CountOnMap;
        public bool deleteAfterUpgrade;
       
    }

    public class SingledecorDataModel : BaseModel
    {
        [SerializeField]
        private SingledecorDataCollection _singledecorData;

        public SingledecorDataModel()
        {
        }

        /// <returns>The count.</returns>
        public int GetCount()
        {
            return this._singledecorData.Count;
        }

        /// <summary>
        /// There is no presence check here, so call Contains first when the ID may be absent.
        /// </summary>
        public SingledecorData GetSingledecor(int singledecorID)
        {
            if (this._singledecorData == null)
                Debug.LogError("Error");
            return _singledecorData[singledecorID];
        }

        public bool Contains(int singledecorID)
        {
            if (_singledecorData.ContainsKey(singledecorID))
                return true;
            return false;
        }

        // Parse quest json form file
        #region Parse from json
        protected override void ParseData(LitJson.JsonData jsonData)
        { 
            // The field is reset before parsing, so a failed parse leaves null rather than the
            // previous collection.
            this._singledecorData = null;
            SingledecorDataParser singleDecorParser = new SingledecorDataParser(jsonData ["storage"]);
            this._singledecorData = singleDecorParser.GetSingledecorData();
        }
        #endregion

        // Context menu
        [ContextMenu("Test")]
        public void TestQuesData()
        {
            foreach(var key in this._singledecorData)
            {
                Debug.LogWarning (key.Key);
            }

        }
    }
}
