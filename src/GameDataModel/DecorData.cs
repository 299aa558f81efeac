/*
 * Data types for decor units: DecorData holds the fields copied from one storage entry, and
 * DecorDataCollection maps entry id to that data.
 */
using UnityEngine;
using LitJson;

namespace GameDataModel
{
	[System.Serializable]
	public class DecorData : UnitDataObj
	{
		public int Base;
		public int DType;
		public int Experience;
		public int Free;
		public int Level;
		public string Preview;
		/// <summary>
		/// Filled from the entry's price object as an int-to-int map.
		/// </summary>
		public DictInt_Int Price;
		public int Skip;
		public string Treasure;
		public string View;
		public int Visible;
	}
	
	[System.Serializable]
	public class DecorDataCollection : SerializableDictionary<int, DecorData>
	{

	}
}
