/*
 * Collects the enabled entries of type "Barter" in the storage JSON into an array of
 * BarterUnitData ordered by ID. It uses BuildingJsonParserHelper for field lookups and fills ID
 * from the entry key, plus treasure, shake and Devel. A root that fails isDataValid yields null.
 */
using System;
using GameDataModel;
using UnityEngine;
using System.Linq;

public class BarterUnitParser
{
    private LitJson.JsonData buildingJsonData;

    public BarterUnitParser(LitJson.JsonData jsonData)
    {
        buildingJsonData = jsonData;
    }

    public BarterUnitData[] GetBarterUnitData()
    {
        BarterUnitData[] resultDataSet = new BarterUnitData[0];
        BuildingJsonParserHelper parserHelper = new BuildingJsonParserHelper(buildingJsonData);

        if (!parserHelper.isDataValid(buildingJsonData))
            return null;

        foreach (var key in buildingJsonData.Keys)
        {
            var miniJasonData = buildingJsonData[key];

            parserHelper = new BuildingJsonParserHelper(miniJasonData);

            bool isActive = miniJasonData["enabled"].ToString() == "1";
            if (!isActive || miniJasonData["type"].ToString() != "Barter")
                continue;

            GameDataModel.BarterUnitData newData = new GameDataModel.BarterUnitData();

            newData.ID = int.Parse(key);
            newData.Treasure = parserHelper.GetStringFromJson("treasure");
            newData.Shake = parserHelper.GetStringFromJson("shake");
            newData.Devel = parserHelper.GetDevelFromJson();

            // Grows the array by one slot for each kept entry. Array.Resize allocates a new array
            // and copies the old elements into it.
            Array.Resize(ref resultDataSet, resultDataSet.Length + 1);
            resultDataSet[resultDataSet.Length - 1] = newData;
        }

        // Sorting by ID makes the order independent of the JSON key order, so keys "12" then "3"
        // come out as IDs 3, 12.
        return resultDataSet.OrderBy(i => i.ID).ToArray();
    }
}
