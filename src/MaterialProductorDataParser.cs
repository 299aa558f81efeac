/*
 * Wraps the item-to-producers map from MaterialProductorsJsonParserHelper into a
 * MaterialProductorsDataCollection, one MaterialProductorsData per item ID.
 */
using System.Collections.Generic;
using GameDataModel;
using UnityEngine;

public class MaterialProductorDataParser
{
    private LitJson.JsonData jsonData;

    public MaterialProductorDataParser(LitJson.JsonData jsonData)
    {
        this.jsonData = jsonData;
    }

    public MaterialProductorsDataCollection GetMaterialProductorData() // zove se u MaterialProductorsDataModels.ParseData()
    {
        MaterialProductorsDataCollection materialProductorsDataCollection = new MaterialProductorsDataCollection();
        // The helper gets the JSON as received, since it reads the storage, crafting and treasures
        // nodes from it.
        MaterialProductorsJsonParserHelper helper = new MaterialProductorsJsonParserHelper(jsonData);
        Dictionary<int, List<int>> materialProductors = helper.LoadMaterialsProductors();
        foreach (KeyValuePair<int, List<int>> mp in materialProductors)
        {
            MaterialProductorsData data = new MaterialProductorsData();
            data.ID = mp.Key;
            // The helper's list is stored as is, not copied, so record and map share it.
            data.Productors = mp.Value;
            materialProductorsDataCollection.Add(mp.Key, data);
        }
        return materialProductorsDataCollection;
    }
}
