/*
 * Model for daily bonuses, parsed from the "daylibonus" node and looked up by day number.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace GameDataModel
{
	public class EverydayBonusDataModel : BaseModel {
		
		[SerializeField]
		private EverydayBonusDataCollection ebData;

		public int GetCount()
		{
			return ebData.Count;
		}
		
		public EverydayBonusData GetData(int day)
		{
			if(ebData == null)
			{
				Debug.LogError("Error");
			}
			return ebData[day];
		}
		
		protected override void ParseData (JsonData jsonData)
		{
			ebData = null;
			// This parser has no validity check and indexes the node by position, so the node must
			// be an array.
			EverydayBonusDataParser cdp = new EverydayBonusDataParser (jsonData ["daylibonus"]);
			
			ebData = cdp.GetEBData ();
		}

		[ContextMenu("Test")]
		public void TestData()
		{
			foreach (KeyValuePair<int, EverydayBonusData> entry in ebData)
				Debug.LogWarning(entry.Key + " " + entry.Value.View);
		}


	}
}
