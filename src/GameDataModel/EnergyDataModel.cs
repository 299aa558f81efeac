/*
 * Model for energy items parsed from the "storage" node. It stores the result in a serialized
 * collection and offers the count, lookup by id, a containment check and the whole collection.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;


namespace GameDataModel
{
	public class EnergyDataModel : BaseModel {
		
		[SerializeField]
		private EnergyDataCollection _energyData;

		public int GetCount()
		{
			return _energyData.Count;
		}
		
		public EnergyData GetEnergyData(int materialID)
		{
			if(_energyData == null)
			{
				Debug.LogError("Error");
			}
			return _energyData[materialID];
		}

		/// <summary>
		/// Returns the stored collection itself, so changes made by callers show up in later
		/// lookups.
		/// </summary>
		public EnergyDataCollection GetAllEnergyData()
		{
			return _energyData;
		}

		public bool Contains(int materialID)
		{
			if(_energyData.ContainsKey(materialID))
			{
				return true;
			}
			return false;
		}
		
		protected override void ParseData (JsonData jsonData)
		{
			// Reset before parsing, so a parse that throws leaves null rather than stale items.
			_energyData = null;
			EnergyDataParser cdp = new EnergyDataParser (jsonData ["storage"]);
			_energyData = cdp.GetEnergyData ();
		}

		[ContextMenu("Test")]
		public void TestData()
		{
			foreach (KeyValuePair<int, EnergyData> entry in _energyData)
				Debug.LogWarning(entry.Value.ID + " " + entry.Value.View + " " + entry.Value.Type);
		}


	}
}
