/*
 * Defines lamp records and a model that fills a lamp dictionary, keyed by ID, from the JSON
 * "storage" node via LampDataParser, with count and lookup accessors and an editor context-menu
 * dump of each title.
 */
using System.Collections.Generic;
using GameDataModel;
using UnityEngine;

namespace GameDataModel
{

	[System.Serializable]
	public class LampData 
    {
		public int ID;
		public string Description;
		public string Preview;
		public string Title;
		public string Treasure;
		public string View;
		public int Visible;
    }

    [System.Serializable]
    public class LampDataCollection : SerializableDictionary<int, LampData>
    { }
}


namespace GameDataModel
{
    public class LampDataModels : BaseModel
    {
		public LampDataCollection _LampData; 
        public int GetCount()
        {
            return _LampData.Count;
        }
        public LampData GetLamp(int ID)
        {
			if(_LampData == null)
                Debug.LogError("Error");
            return _LampData[ID];
        }

        protected override void ParseData(LitJson.JsonData jsonData)
        {
            // Reset first so an exception during parsing leaves the field null rather than the old
            // data; LampDataParser keeps only entries enabled as "1" and typed "Lamp".
            _LampData = null;
            LampDataParser parser = new LampDataParser(jsonData["storage"]);
			_LampData = parser.GetLampData();			
        }
        [ContextMenu("Test")]
        public void TestData()
        {
            foreach (KeyValuePair<int, LampData> l in _LampData)
            {
                Debug.LogWarning(l.Key + " " + l.Value.Title);
            }
        }
    }
}
