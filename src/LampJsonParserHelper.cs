/*
 * Stores one lamp JSON node as dataToSearch for inherited lookups.
 */
using UnityEngine;
using GameDataModel;

public class LampJsonParserHelper : JsonParserHelper
{
    public LampJsonParserHelper(LitJson.JsonData dataToSearch)
    {
        this.dataToSearch = dataToSearch;
    }
}
