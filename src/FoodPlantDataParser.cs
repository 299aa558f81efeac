/*
 * Builds a FoodPlantDataCollection from a JSON object whose keys are numeric ids. GetAnimalsData
 * first has the helper check the whole object. It then walks each entry and keeps only enabled
 * entries of type "Tree", copying their scalar fields through a FoodPlantJsonParserHelper made for
 * that entry. Input, output, time and capacity come from the first element of the entry's devel
 * lists.
 */
using GameDataModel;
using LitJson;
using System.Linq;
using UnityEngine;

public class FoodPlantDataParser
{
    private JsonData jsonData;

    public FoodPlantDataParser(JsonData jsonData)
    {
        this.jsonData = jsonData;
    }

    public FoodPlantDataCollection GetAnimalsData()
    {
        FoodPlantDataCollection tFoodPlantDataCollection = new FoodPlantDataCollection();

        FoodPlantJsonParserHelper parser = new FoodPlantJsonParserHelper(jsonData);
        // An invalid root gives null, not an empty collection, so callers must check for null.
        if (!parser.isDataValid(jsonData))
            return null;

        foreach (string key in jsonData.Keys)
        {
            JsonData itemData = jsonData[key];
            // A new helper for each entry makes the field lookups below search that entry and not
            // the root.
            parser = new FoodPlantJsonParserHelper(itemData);

            // Only the exact string "1" counts as enabled; any other value skips the entry.
            bool isEnabled = itemData["enabled"].ToString() == "1";
            bool isType = itemData["type"].ToString() == "Tree";

            if (!isEnabled || !isType) continue;

            FoodPlantData tempTreeData = new FoodPlantData();

            // The key must parse as an int; a non-numeric key throws FormatException and ends the
            // whole parse.
            tempTreeData.ID = int.Parse(key);
            tempTreeData.Base = parser.GetIntFromJson("base");
            tempTreeData.Level = parser.GetIntFromJson("level");
            tempTreeData.Skip = parser.GetIntFromJson("skip");
            tempTreeData.SpeedUp = parser.GetIntFromJson("speedup");
            tempTreeData.Treasure = parser.GetStringFromJson("treasure");
            tempTreeData.View = parser.GetStringFromJson("view");
            tempTreeData.Visible = parser.GetIntFromJson("visible");
            tempTreeData.Price = parser.GetDictIntFromJson("price");

            var develData = parser.GetDevelFromJson();

            // Only the first element of each devel list is used; First throws on an empty list,
            // which aborts the whole parse.
            tempTreeData.In = develData.Obj.First();
            tempTreeData.Out = develData.Rew.First();
            
            tempTreeData.Time = develData.Req.First().t;
            tempTreeData.Capacity = develData.Req.First().c;

            tFoodPlantDataCollection.Add(int.Parse(key), tempTreeData);
        }
        return tFoodPlantDataCollection;
    }
}
