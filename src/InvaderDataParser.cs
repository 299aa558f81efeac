/*
 * Builds an InvaderDataCollection from the storage object, keeping only entries whose type is
 * "Invader" and recording their devel data and the treasure names listed under devel.req.
 */
using GameDataModel;
using System.Collections.Generic;
using UnityEngine;

public class InvaderDataParser
{
    private LitJson.JsonData jsonData;

    public InvaderDataParser(LitJson.JsonData jsonData)
    {
        this.jsonData = jsonData;
    }
    public InvaderDataCollection GetInvaderData()
    {
        InvaderDataCollection invaderDataCollection = new InvaderDataCollection();
        InvaderDataJsonParserHelper helper = new InvaderDataJsonParserHelper(jsonData);

        if (!helper.isDataValid(jsonData))
        {
            return null;
        }

        foreach (string key in jsonData.Keys)
        {
            LitJson.JsonData value = jsonData[key];
            helper = new InvaderDataJsonParserHelper(value);
            if (value["type"].ToString() != "Invader")
                continue;
            var treasuresDevelList = new List<string>();
            // Req keys are read as "1" to N where N is the key count, so they must be numbered
            // consecutively from 1; keys "1" and "2" give two treasures in that order.
            for (int i = 1; i < value["devel"]["req"].Keys.Count + 1; i++)
            {
                treasuresDevelList.Add(value["devel"]["req"][i.ToString()]["treasure"].ToString());
            }
            // Only Id, Devel and treasures are set; Level, CountOnMap, Time, Market and Duration
            // keep their zero defaults.
            InvaderData data = new InvaderData()
            {
                Id = int.Parse(key),
                Devel = helper.GetDevelFromJson(),
                treasures = treasuresDevelList
            };

            invaderDataCollection.Add(int.Parse(key), data);
        }
        return invaderDataCollection;
    }
}
