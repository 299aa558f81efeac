/*
 * Builds an EnergyDataCollection from a JSON object keyed by numeric id strings. It keeps only
 * entries whose type matches "energy" in any letter case and whose enabled text is "1". One
 * validity check runs on the whole object first, and a failure returns null. Each kept entry gets
 * its own EnergyJsonParserHelper, and its fields are copied into an EnergyData, with Visible
 * turned into a bool and Type stored lower-cased.
 */
using UnityEngine;
using GameDataModel;
using LitJson;

public class EnergyDataParser 
{
	private JsonData energyJsonData;
	
	public EnergyDataParser(JsonData jsonData)
	{
		energyJsonData = jsonData;
	}
	
	public EnergyDataCollection GetEnergyData()
	{	
		EnergyDataCollection _dataObj= new EnergyDataCollection();
		
		EnergyJsonParserHelper parseHelper = new EnergyJsonParserHelper(energyJsonData);
		if (!parseHelper.isDataValid (energyJsonData))
		{
			return null;
		}
		
		foreach (string key in energyJsonData.Keys)
		{		
			
			JsonData data = energyJsonData[key];
			
			parseHelper = new EnergyJsonParserHelper(data);
			
			// ToLower makes the match case-insensitive, so "Energy" and "ENERGY" both pass; here
			// enabled holds the type match and visible holds the "1" flag, and only both together
			// decide the skip.
			bool enabled = data["type"].ToString().ToLower() == "energy";


			
			bool visible = data["enabled"].ToString() == "1";

			if(!visible || !enabled)
			{
				continue;
			}
			
			EnergyData energy = new EnergyData ();
			energy.ID = int.Parse(key);
			energy.Market = parseHelper.GetIntFromJson("market");
			energy.Enabled = parseHelper.GetIntFromJson("enabled");
			energy.New = parseHelper.GetIntFromJson("new");
			// Only the exact value 1 maps to true; 0, 2 or any other number give false.
			energy.Visible = parseHelper.GetIntFromJson("visible") == 1 ? true : false;
			energy.Order = parseHelper.GetIntFromJson("order");
			energy.View = parseHelper.GetStringFromJson("view");
			energy.Preview = parseHelper.GetStringFromJson("preview");
			energy.Backview = parseHelper.GetStringFromJson("backview");
			energy.Title = parseHelper.GetStringFromJson("title");
			energy.Description = parseHelper.GetStringFromJson("description");
			energy.Price = parseHelper.GetDictIntFromJson("price");
			energy.Count = parseHelper.GetIntFromJson("count");
			energy.OutSid = parseHelper.GetIntFromJson("out");
			// Stored lower-cased, matching the case used by the type filter above.
			energy.Type = parseHelper.GetStringFromJson("type").ToLower();



			
			_dataObj.Add(int.Parse(key), energy);
		}
		
		return _dataObj;
	}
}

/** Helper for energy parsing
 */
public class EnergyJsonParserHelper : JsonParserHelper 
{
	/// <summary>
	/// Points the inherited lookup methods at the given node, either the whole object or one energy
	/// entry.
	/// </summary>
	public EnergyJsonParserHelper(JsonData dataToSearch)
	{
		this.dataToSearch = dataToSearch;
	}
}
