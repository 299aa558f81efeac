/*
 * Model for field tiles parsed from "storage". Its lookups check the key first and return false or
 * null for unknown ids. After each parse it also records the fixed unit type "field".
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;


namespace GameDataModel
{
	public class FieldTileModel : BaseModel {
		
		[SerializeField]
		private FieldTileDataCollection _fieldTileData;
		
		[SerializeField]
		private string type;

		public int GetCount()
		{
			return _fieldTileData.Count;
		}
		
		public bool Contains(int ID)
		{
			if(_fieldTileData.ContainsKey(ID))
			{
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// An unknown id reads as not visible rather than throwing.
		/// </summary>
		public bool IsVisible(int ID)
		{
			if(_fieldTileData.ContainsKey(ID))
			{
				return _fieldTileData[ID].Visible;
			}
			return false;
		}
		
		public FieldTileData GetFieldTileData(int ID)
		{
			if(_fieldTileData.ContainsKey(ID))
			{
				return _fieldTileData[ID];
			}
			return null;
		}
		
		public string GetUnitType()
		{
			return type;
		}
		
		protected override void ParseData (JsonData jsonData)
		{
			_fieldTileData = null;
			FieldTileDataParser cdp = new FieldTileDataParser (jsonData ["storage"]);
			
			_fieldTileData = cdp.GetFieldData ();
			
			// Set after the parse, so if parsing throws, type keeps its previous value.
			type = "field";
		}

		[ContextMenu("Test")]
		public void TestData()
		{
			// Reads Price key 2, so every tile's cost must have that key or this test method
			// fails.
			foreach (KeyValuePair<int, FieldTileData> entry in _fieldTileData)
				Debug.LogWarning("Field " + entry.Value.ID+ " " + entry.Value.Price[2]);
		}

	}
}
