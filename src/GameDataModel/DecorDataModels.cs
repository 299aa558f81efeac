/*
 * Model holding parsed decor data, looked up by id. ParseData feeds the "storage" node to
 * DecorDataParser. The count, lookup and containment methods need that parse to have produced a
 * collection.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;


namespace GameDataModel
{
	public class DecorDataModels : BaseModel {

		public DecorDataCollection _DecorData;

		public int GetCount()
		{
			return _DecorData.Count;
		}
		
		public DecorData GetDecor(int ID)
		{
			if(_DecorData == null)
			{
				Debug.LogError("Error");
			}
			return _DecorData[ID];
		}

		public bool Contains(int ID)
		{
			if(_DecorData.ContainsKey(ID))
			{
				return true;
			}
			return false;
		}

		protected override void ParseData(JsonData jsonData)
		{
			// Cleared first, so a parse that throws leaves null rather than the previous data.
			_DecorData = null;
			DecorDataParser cdp = new DecorDataParser (jsonData ["storage"]);
			_DecorData = cdp.GetDecorData();

		}

		[ContextMenu("Test")]
		public void TestQuesData()
		{
			foreach (KeyValuePair<int, DecorData> entry in _DecorData)
				Debug.LogWarning("decor " + entry.Key + " / " + entry.Value.DType);
		}


	}
}
