/*
 * Builds the hut collection from the storage section. Enabled entries of type "Hut" become HutData
 * objects keyed by id. Their scalar fields, devel data, level time and energy maps and improve
 * stages are read through HutJsonParserHelper.
 */
using GameDataModel;
using LitJson;
using System.Collections.Generic;

public class HutDataParser
{
    private readonly JsonData wigwamJsonData;

    public HutDataParser(JsonData jsonData)
    {
        wigwamJsonData = jsonData;
    }

    public HutDataCollection GetWigwamData()
    {
        HutDataCollection tHutDataCollection = new HutDataCollection();

        HutJsonParserHelper parser = new HutJsonParserHelper(wigwamJsonData);
        // An invalid root gives null, not an empty collection.
        if (!parser.isDataValid(wigwamJsonData))
            return null;

        foreach (string key in wigwamJsonData.Keys)
        {
            JsonData itemData = wigwamJsonData[key];
            parser = new HutJsonParserHelper(itemData);

            // Only the exact string "1" counts as enabled; any other value skips the entry.
            bool isEnabled = itemData["enabled"].ToString() == "1";
            bool isType = itemData["type"].ToString() == "Hut";

            if (!isEnabled || !isType) continue;

            HutData tempHutData = new HutData();

            tempHutData.ID = int.Parse(key);
            tempHutData.Base = parser.GetIntFromJson("base");
            tempHutData.Level = parser.GetIntFromJson("level");
            tempHutData.Treasure = parser.GetStringFromJson("treasure");
            tempHutData.Shake = parser.GetStringFromJson("shake");
            // Type always holds "Hut" here, because entries of other types were skipped above.
            tempHutData.Type = parser.GetStringFromJson("type");
            tempHutData.Visible = parser.GetIntFromJson("visible");
            tempHutData.Price = parser.GetDictIntFromJson("price");
            // CountOnMap is read from the count field.
            tempHutData.CountOnMap = parser.GetIntFromJson("count");
            tempHutData.Devel = parser.GetDevelFromJson();
            tempHutData.LevelTime = parser.GetTimes();
            tempHutData.LevelEnergy = parser.GetEnergy();
            // An entry without an improve section gets an empty list, so GetStagesCount returns 0
            // rather than throwing.
            if (itemData.Keys.Contains("improve"))
            {
                HutJsonParserHelper improveParser = new HutJsonParserHelper(itemData["improve"]);
                // The stages come from improve.require, read by a second helper that searches the
                // improve node.
                tempHutData.Improve = improveParser.GetListDictIntFromJson("require");
            }
            else
            {
                tempHutData.Improve = new List<DictInt_Int>();
            }
            tHutDataCollection.Add(int.Parse(key), tempHutData);
        }
        return tHutDataCollection;
    }
}
