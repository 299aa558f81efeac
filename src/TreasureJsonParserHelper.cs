/*
 * Points the shared JsonParserHelper lookups at a treasure JSON node.
 */
using GameDataModel;
using LitJson;
using UnityEngine;

public class TreasureJsonParserHelper : JsonParserHelper
{
    public TreasureJsonParserHelper(JsonData dataToSearch)
    {
        this.dataToSearch = dataToSearch;
    }
}
