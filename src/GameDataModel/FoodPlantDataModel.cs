/*
 * Model for food plants, filled from the "storage" node by FoodPlantDataParser.GetAnimalsData. It
 * exposes the count, a containment check and lookup by id over a public collection.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;


namespace GameDataModel
{
	public class FoodPlantDataModel : BaseModel {
		
		public FoodPlantDataCollection _foodData;

		public int GetCount()
		{
			return _foodData.Count;
		}

		public bool Contains(int ID)
		{
			if(_foodData.ContainsKey(ID))
			{
				return true;
			}
			return false;
		}
		
		public FoodPlantData GetFoodPlant(int ID)
		{
			if(_foodData == null)
			{
				Debug.LogError("Error");
			}
			return _foodData[ID];
		}
		
		protected override void ParseData (JsonData jsonData)
		{
			// Cleared before parsing, so a parse that throws leaves null rather than old data.
			_foodData = null;
			FoodPlantDataParser cdp = new FoodPlantDataParser (jsonData ["storage"]);
			_foodData = cdp.GetAnimalsData ();
		}

		[ContextMenu("Test")]
		public void TestData()
		{
			// Logs each id, then every price pair of that plant.
			foreach (KeyValuePair<int, FoodPlantData> entry in _foodData)
			{
				Debug.LogWarning(entry.Key);
				foreach(KeyValuePair<int, int> price in entry.Value.Price)
				{
					Debug.LogWarning(price.Key + " " + price.Value);
				}
			}
		}
	}
}
