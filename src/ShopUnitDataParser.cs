/*
 * Builds the array of shop units from the "storage" JSON section. GetShopUnitData keeps entries
 * whose "enabled" is "1", asks a per-entry helper for the unit instance, and stores only units
 * that have one. The helper reads one of two layouts: maps of "level", "p" and "cost" inside
 * "instance", or numbered level objects. Results follow the section's key order.
 */
using GameDataModel;
using LitJson;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Shop unit data parser.
/// </summary>
public class ShopUnitDataParser
{
	private JsonData shopUnitJsonData;

	/// <summary>
	/// Initializes a new instance of the <see cref="ShopUnitDataParser"/> class.
	/// </summary>
	/// <param name="jsonData">Json data.</param>
	public ShopUnitDataParser (JsonData jsonData)
	{
		shopUnitJsonData = jsonData;
	}

	/// <summary>
	/// Gets the shop unit data.
	/// </summary>
	/// <returns>The shop unit data.</returns>
	public ShopUnitData[] GetShopUnitData ()
	{
		// Starts empty, so a valid section with no usable units yields an empty array rather than
		// null.
		ShopUnitData[] shopUnitData = new ShopUnitData[0];
		ShopUnitJsonParserHelper shopUnitJsonHelper = new ShopUnitJsonParserHelper (shopUnitJsonData);   
		if (!shopUnitJsonHelper.isDataValid (shopUnitJsonData)) {
			return null;
		}

		foreach (string currentKey in shopUnitJsonData.Keys) {
			JsonData currentData = shopUnitJsonData [currentKey];
			shopUnitJsonHelper = new ShopUnitJsonParserHelper (currentData);
			bool isCommon = (currentData ["enabled"].ToString () == ("1"));
			if (!isCommon) {
				continue;
			}
			ShopUnitData itemShopUnitData = new ShopUnitData ();
			itemShopUnitData.ID = int.Parse (currentKey);
			itemShopUnitData.UnitInstance = shopUnitJsonHelper.GetInstance ();
			itemShopUnitData.marketId = shopUnitJsonHelper.GetIntFromJson ("market");
			if (itemShopUnitData.UnitInstance != null) {
				itemShopUnitData.CountOnMap = itemShopUnitData.UnitInstance.Level.Count;
			}
			// An explicit "count" overrides the default taken from the level count. For example,
			// three levels with "count": 5 give CountOnMap 5; without "count" it is 3.
			if (currentData.Keys.Contains ("count")) {
				itemShopUnitData.CountOnMap = shopUnitJsonHelper.GetIntFromJson ("count");
			}
			if (itemShopUnitData.UnitInstance != null) {
				// Grows the array by one slot per kept unit. Units without an instance are dropped
				// here, even though their ID and market were already read.
				Array.Resize (ref shopUnitData, shopUnitData.Length + 1);
				shopUnitData [shopUnitData.Length - 1] = itemShopUnitData;
			}
		}
        return shopUnitData;
	}

   
}

public class ShopUnitJsonParserHelper : JsonParserHelper
{
	public ShopUnitJsonParserHelper (JsonData dataToSearch)
	{
		this.dataToSearch = dataToSearch;
	}

	public UnitInstance GetInstance ()
	{
		if (!dataToSearch.Keys.Contains ("instance"))
			return null;
		// When the helper finds a valid "level" under "instance", the map layout is read;
		// otherwise "instance" is treated as numbered level objects.
		return IsDataToSearchValid ("instance", "level") ? GetInstanceOldTransferProtocol () : GetInstanceNewTransferProtocol ();
	}

	private UnitInstance GetInstanceOldTransferProtocol ()
	{
		UnitInstance instance = new UnitInstance ();
		ShopUnitJsonParserHelper helper = new ShopUnitJsonParserHelper (dataToSearch ["instance"]);
		instance.Level = helper.GetDictIntFromJson ("level");
		instance.P = helper.GetDictIntFromJson ("p");
		instance.Cost = new List<DictInt_Int> ();
		foreach (string dictKey in helper.dataToSearch["cost"].Keys) {
			DictInt_Int dict = new DictInt_Int ();
			foreach (string costKey in helper.dataToSearch["cost"][dictKey].Keys) {
				// Empty-string values are skipped, so each map holds only keys that have a value.
				if (!string.IsNullOrEmpty (helper.dataToSearch ["cost"] [dictKey] [costKey].ToString ())) {
					dict.Add (int.Parse (costKey), int.Parse (helper.dataToSearch ["cost"] [dictKey] [costKey].ToString ()));
				}
			}
			instance.Cost.Add (dict);
		}
		return instance;
	}

	private UnitInstance GetInstanceNewTransferProtocol ()
	{
		int count = 0;
		// Counts consecutive level keys from "1" upward, stopping at the first gap or at 99. For
		// example, keys "1", "2", "3" and "5" give count 3, and level 5 is ignored.
		for (int i = 1; i < 100; i++) {
			if (!IsValidKeyInJson (dataToSearch ["instance"], i.ToString ()))
				break;
			count = i;
		}
		UnitInstance instance = new UnitInstance ();
		for (int i = 1; i <= count; i++) {
			string key = i.ToString ();
			ShopUnitJsonParserHelper helper = new ShopUnitJsonParserHelper (dataToSearch ["instance"] [key]);
			// Level and P are keyed by level number, and Cost gets one map per level in order, so
			// Cost[i - 1] belongs to level i.
			instance.Level [i] = helper.GetIntFromJson ("level");
			instance.P [i] = helper.GetIntFromJson ("p");
			DictInt_Int costDict = new DictInt_Int ();
			foreach (string costKey in helper.dataToSearch["cost"].Keys) {
				if (!string.IsNullOrEmpty (helper.dataToSearch ["cost"] [costKey].ToString ())) {
					costDict.Add (int.Parse (costKey), int.Parse (helper.dataToSearch ["cost"] [costKey].ToString ()));
				}
			}
			instance.Cost.Add (costDict);
		}
		return instance;
	}
}
