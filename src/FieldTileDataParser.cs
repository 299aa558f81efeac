/*
 * Builds a FieldTileDataCollection from the enabled entries whose type is exactly "Field", and
 * returns null if the validity check fails. Each tile takes its visible flag and view from the
 * entry. Its Price comes from instance.cost["1"], read through a helper re-scoped to the cost
 * object.
 */
using UnityEngine;
using GameDataModel;
using LitJson;

public class FieldTileDataParser 
{
	private JsonData fieldJsonData;
	
	public FieldTileDataParser(JsonData jsonData)
	{
		fieldJsonData = jsonData;
	}
	
	public FieldTileDataCollection GetFieldData()
	{	
		FieldTileDataCollection _dataObj= new FieldTileDataCollection();
		FieldTileJsonParserHelper parseHelper = new FieldTileJsonParserHelper(fieldJsonData);
		if (!parseHelper.isDataValid (fieldJsonData))
		{
			return null;
		}
		
		foreach (string key in fieldJsonData.Keys)
		{		
			
			JsonData data = fieldJsonData[key];
			
			parseHelper = new FieldTileJsonParserHelper(data);
			
			bool animalBool = data["type"].ToString() == "Field";
			bool enabled = data["enabled"].ToString() == "1";

			if(!enabled || !animalBool)
			{
				continue;
			}
			
			FieldTileData energy = new FieldTileData ();
			energy.ID =int.Parse(key);
			// Only 1 counts as visible.
			energy.Visible = parseHelper.GetIntFromJson("visible") == 1 ? true : false;
			energy.View = parseHelper.GetStringFromJson("view");

			// The helper is replaced so that key "1" is looked up inside instance.cost rather than
			// at the top of the entry.
			parseHelper = new FieldTileJsonParserHelper(data["instance"]["cost"]);

			energy.Price = parseHelper.GetDictIntFromJson("1");
			
			_dataObj.Add(int.Parse(key), energy);
		}
		
		return _dataObj;
	}
}

/** Helper for field tile parsing
 */
public class FieldTileJsonParserHelper : JsonParserHelper 
{
	public FieldTileJsonParserHelper(JsonData dataToSearch)
	{
		this.dataToSearch = dataToSearch;
	}
}
