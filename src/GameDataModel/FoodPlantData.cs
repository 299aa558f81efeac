/*
 * Food plant types: FoodPlantData holds one entry's stats along with its In, Out and Price maps,
 * and FoodPlantDataCollection maps id to it.
 */
using UnityEngine;
using LitJson;


namespace GameDataModel 
{
	[System.Serializable]
	public class FoodPlantData : UnitDataObj
	{
		public int Base;
		public int Capacity;
		/// <summary>
		/// Amount - Outfit
		/// </summary>
		public DictInt_Int In;
		public int Level;
		/// <summary>
		/// Amount - Outfit
		/// </summary>
		public DictInt_Int Out;
		/// <summary>
		/// Int-to-int map, matching the price maps of the other unit types.
		/// </summary>
		public DictInt_Int Price;
		public int Skip;
		public int SpeedUp;
		public int Time;		
		public string Treasure;
		public string View;
		public int Visible;
	}

	[System.Serializable]
	public class FoodPlantDataCollection : SerializableDictionary<int, FoodPlantData>
	{
		
	}

}
