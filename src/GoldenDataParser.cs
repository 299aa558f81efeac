/*
 * Builds the golden-item collection from the storage section. Once the helper accepts the root,
 * each entry that is enabled and of type "Golden" becomes a GoldenData keyed by its numeric id.
 * All other entries are skipped, so the same storage object can feed the parsers for other types.
 */
using GameDataModel;
using LitJson;
using UnityEngine;

/// <summary> parser </summary>
public class GoldenDataParser
{
    private JsonData jsonData;

    public GoldenDataParser(JsonData jsonData)
    {
        this.jsonData = jsonData;
    }

    public GoldenDataCollection GetGoldenData()
    {
        GoldenDataCollection tGoldenDataCollection = new GoldenDataCollection();

        GoldenJsonParserHelper parser = new GoldenJsonParserHelper(jsonData);
        // An invalid root gives null, not an empty collection.
        if (!parser.isDataValid(jsonData))
            return null;

        foreach (string key in jsonData.Keys)
        {
            JsonData itemData = jsonData[key];
            // A new helper for each entry makes the field lookups below search that entry only.
            parser = new GoldenJsonParserHelper(itemData);

            // Both checks are exact string matches, case included: enabled must be "1" and type
            // must be "Golden".
            bool isEnabled = itemData["enabled"].ToString() == "1";
            bool isType = itemData["type"].ToString() == "Golden";

            if (!isEnabled || !isType) continue;

            GoldenData tempGoldenData = new GoldenData();

            // The key must parse as an int; a non-numeric key throws and ends the whole parse.
            tempGoldenData.ID = int.Parse(key);
            tempGoldenData.Base = parser.GetIntFromJson("base");
            tempGoldenData.Experience = parser.GetIntFromJson("experience");
            tempGoldenData.Level = parser.GetIntFromJson("level");
            tempGoldenData.Market = parser.GetIntFromJson("market");
            tempGoldenData.Preview = parser.GetStringFromJson("preview");
            tempGoldenData.Price = parser.GetDictIntFromJson("price");
            tempGoldenData.Shake = parser.GetStringFromJson("shake");
            tempGoldenData.SpeedUp = parser.GetIntFromJson("speedup");
            tempGoldenData.Time = parser.GetIntFromJson("time");
            tempGoldenData.Treasure = parser.GetStringFromJson("treasure");
            tempGoldenData.View = parser.GetStringFromJson("view");
            tempGoldenData.Visible = parser.GetIntFromJson("visible");
            tempGoldenData.Capacity = parser.GetIntFromJson("capacity");
            // These flags are stored as numbers, and any value above zero means true; 0 or a
            // negative value gives false.
            tempGoldenData.InfiniteCapacity = parser.GetIntFromJson("infiniteCapacity") > 0 ? true : false;
            tempGoldenData.Disappear = parser.GetIntFromJson("disappears") > 0 ? true : false;
            // CountOnMap is read from the gcount field.
            tempGoldenData.CountOnMap = parser.GetIntFromJson("gcount");

            tGoldenDataCollection.Add(int.Parse(key), tempGoldenData);
        }
        return tGoldenDataCollection;
    }
}
