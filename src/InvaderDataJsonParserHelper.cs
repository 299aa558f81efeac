/*
 * Stores one invader JSON node as dataToSearch for inherited lookups.
 */
using UnityEngine;
using GameDataModel;

public class InvaderDataJsonParserHelper : JsonParserHelper
{
    public InvaderDataJsonParserHelper(LitJson.JsonData dataToSearch)
    {
        this.dataToSearch = dataToSearch;
    }
}
