/*
 * Turns a JSON object keyed by numeric id strings into a DecorDataCollection of the entries that
 * are enabled and whose type is exactly "Decor". The parser first checks the whole object once
 * through a helper, and if that check fails it returns null instead of an empty collection. For
 * each entry it then builds a fresh DecorJsonParserHelper, so the helper's Get calls read fields
 * of that entry only.
 */
using UnityEngine;
using GameDataModel;
using LitJson;

public class DecorDataParser
{
	private JsonData decorJsonData;

	public DecorDataParser (JsonData jsonData)
	{
		decorJsonData = jsonData;
	}

	public DecorDataCollection GetDecorData ()
	{	
		DecorDataCollection _dataObj = new DecorDataCollection ();
		
		// The helper built on the whole object is used only for this validity check; each entry
		// gets its own helper below.
		DecorJsonParserHelper parseHelper = new DecorJsonParserHelper (decorJsonData);
		if (!parseHelper.isDataValid (decorJsonData)) {
			return null;
		}
		
		foreach (string key in decorJsonData.Keys) {

			JsonData data = decorJsonData [key];

			parseHelper = new DecorJsonParserHelper (data);

			// Both "enabled" and "type" are read straight from the entry rather than through the
			// helper; an entry counts as enabled only when its text is exactly "1", so "true" or
			// "2" are skipped.
			bool enabled = data ["enabled"].ToString () == "1";

			if (!enabled || data ["type"].ToString() != "Decor") {
				continue;
			}

			DecorData decorItem = new DecorData ();
			// int.Parse throws on a key that is not an integer, which ends the whole parse rather
			// than skipping the entry.
			decorItem.ID = int.Parse (key);
			decorItem.Base = parseHelper.GetIntFromJson ("base");
			decorItem.DType = parseHelper.GetIntFromJson ("dtype");
			decorItem.Experience = parseHelper.GetIntFromJson ("experience");
			decorItem.Free = parseHelper.GetIntFromJson ("free");
			decorItem.Level = parseHelper.GetIntFromJson ("level");
			decorItem.Preview = parseHelper.GetStringFromJson ("preview");
			decorItem.Price = parseHelper.GetDictIntFromJson ("price");
			decorItem.Skip = parseHelper.GetIntFromJson ("skip");
			decorItem.Treasure = parseHelper.GetStringFromJson ("treasure");
			decorItem.View = parseHelper.GetStringFromJson ("view");
			decorItem.Visible = parseHelper.GetIntFromJson ("visible");

			_dataObj.Add (int.Parse (key), decorItem);
		}
	
		return _dataObj;
	}
}

/** Helper for decor parsing
 */
public class DecorJsonParserHelper : JsonParserHelper
{
	/// <summary>
	/// Points the inherited lookup methods at the given node, which is either the whole storage
	/// object or one entry.
	/// </summary>
	public DecorJsonParserHelper (JsonData dataToSearch)
	{
		this.dataToSearch = dataToSearch;
	}
}
