/*
 * Builds the Hfloors collection from the storage section. Each entry is keyed by its numeric key,
 * which also becomes its Sid. The helper's methods for level tiers and kick tables fill the nested
 * data.
 */
using GameDataModel;
using LitJson;

public class HFloorsDataParser
{
    private JsonData hFloorsJsonData;

    public HFloorsDataParser(JsonData jsonData)
    {
        hFloorsJsonData = jsonData;
    }

    public HFloorsDataCollection GetHFloorsData()
    {
        HFloorsDataCollection tHFloorsDataCollection = new HFloorsDataCollection();

        HFloorsJsonParserHelper parser = new HFloorsJsonParserHelper(hFloorsJsonData);
        // An invalid root gives null, not an empty collection.
        if (!parser.isDataValid(hFloorsJsonData))
            return null;

        foreach (string key in hFloorsJsonData.Keys)
        {
            JsonData itemData = hFloorsJsonData[key];
            parser = new HFloorsJsonParserHelper(itemData);

            // There is no enabled check here: every entry of type "Hfloors" is kept, whether
            // enabled or not.
            bool isType = itemData["type"].ToString() == "Hfloors";

            if (!isType) continue;

            HFloorsData tempHFloorsData = new HFloorsData();
            // The key must parse as an int; a non-numeric key throws and ends the whole parse.
            tempHFloorsData.Sid = int.Parse(key);
            tempHFloorsData.Price = parser.GetDictIntFromJson("price");

            // CountOnMap is read from the countOnMap field.
            tempHFloorsData.CountOnMap = parser.GetIntFromJson("countOnMap");
            tempHFloorsData.Title = parser.GetStringFromJson("title");
            tempHFloorsData.Time = parser.GetIntFromJson("time");
            tempHFloorsData.Treasure = parser.GetStringFromJson("treasure");
            tempHFloorsData.HFloorsLevels = parser.GetHFloorsLevelsDataFromJson();
            tempHFloorsData.HFloorsKicks = parser.GetHFloorsKicksFromJson();
            tHFloorsDataCollection.Add(int.Parse(key), tempHFloorsData);
        }
        return tHFloorsDataCollection;
    }
}
