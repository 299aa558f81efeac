/*
 * Points the base helper's lookups at the given JSON node through dataToSearch.
 */
using GameDataModel;
using LitJson;
using UnityEngine;

public class TravelJsonParserHelper : JsonParserHelper
{
    public TravelJsonParserHelper(JsonData dataToSearch)
    {
        this.dataToSearch = dataToSearch;
    }
}
