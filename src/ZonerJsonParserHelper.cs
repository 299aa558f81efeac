/*
 * Points the shared JsonParserHelper lookups at a zoner JSON node.
 */
using GameDataModel;
using LitJson;
using UnityEngine;

public class ZonerJsonParserHelper : JsonParserHelper
{
    public ZonerJsonParserHelper(JsonData dataToSearch)
    {
        this.dataToSearch = dataToSearch;
    }
}
