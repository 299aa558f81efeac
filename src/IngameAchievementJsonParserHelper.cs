/*
 * Stores one achievement JSON node as the inherited dataToSearch for lookups.
 */
using GameDataModel;
using UnityEngine;

public class IngameAchievementJsonParserHelper : JsonParserHelper
{ 
    public IngameAchievementJsonParserHelper(LitJson.JsonData dataToSearch)
    {
        this.dataToSearch = dataToSearch;
    }
}
