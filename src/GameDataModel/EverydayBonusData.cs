/*
 * Per-day bonus types: one day's view and bonus map, plus a collection keyed by day number.
 */
using UnityEngine;
using LitJson;


namespace GameDataModel 
{
	[System.Serializable]
	public class EverydayBonusData
	{
		public int Day;
		public string View;
		/// <summary>
		/// material - count
		/// </summary>
		public DictInt_Int Bonus;
	}

	[System.Serializable]
	public class EverydayBonusDataCollection : SerializableDictionary<int, EverydayBonusData>
	{
		
	}

}
