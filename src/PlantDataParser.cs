/*
 * Builds a PlantDataCollection from the storage JSON, keeping entries whose "enabled" text is "1"
 * and whose "type" is "Plant". Each kept entry's integer key becomes both its ID and its
 * dictionary key. The helper is rebound to each entry, so every Get call reads that plant's
 * fields. Returns null if the helper rejects the root.
 */
using GameDataModel;
using LitJson;
using UnityEngine;

public class PlantDataParser
{
    private JsonData plantJsonData;

    public PlantDataParser(JsonData jsonData)
    {
        plantJsonData = jsonData;
    }

    public PlantDataCollection GetPlantData()
    {
        PlantDataCollection plantData = new PlantDataCollection();

        PlantJsonParserHelper helper = new PlantJsonParserHelper(plantJsonData);

        if (!helper.isDataValid(plantJsonData))
            return null;

        foreach (var plantId in plantJsonData.Keys)
        {
            var data = plantJsonData[plantId];
            helper = new PlantJsonParserHelper(data);
            bool active = data["enabled"].ToString() == "1";

            if (!active  || data["type"].ToString() != "Plant")
                continue;

            PlantData plantTemp = new PlantData();
            plantTemp.ID = int.Parse(plantId);
            // Level is filled from the "levels" key, not from "level".
            plantTemp.Level = helper.GetIntFromJson("levels");
            plantTemp.LevelTime = helper.GetIntFromJson("levelTime");
            plantTemp.Order = helper.GetIntFromJson("order");
            plantTemp.Outs = helper.GetDictIntFromJson("outs");
            plantTemp.Preview = helper.GetStringFromJson("preview");
            plantTemp.Price = helper.GetDictIntFromJson("price");
            plantTemp.Speedup = helper.GetStringFromJson("speedup");
            plantTemp.View = helper.GetStringFromJson("view");
            plantTemp.Visible = helper.GetIntFromJson("visible");
            plantTemp.Require = helper.GetDictIntFromJson("require");
            // int.Parse throws on a non-integer key.
            plantData.Add(int.Parse(plantId), plantTemp);
        }

        return plantData;
    }
}
