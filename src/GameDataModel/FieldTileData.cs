/*
 * Field tile types: one tile's view, visibility, level and price, plus a collection keyed by tile
 * id.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameDataModel
{
	[System.Serializable] 
	public class FieldTileData : UnitDataObj
	{
		/// <summary>
		/// FieldTileDataParser does not set Base or Level, so both stay 0 on that path.
		/// </summary>
		public int Base;
		public string View;

		public bool Visible;
		public int Level;
		public DictInt_Int Price;
	}


	/// <summary>
	/// Dictionary
	/// </summary>
	[System.Serializable] 
	public class FieldTileDataCollection : SerializableDictionary<int,FieldTileData>
	{
		
	}
}
