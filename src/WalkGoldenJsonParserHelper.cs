/*
 * Points the shared JsonParserHelper lookups at a walk-golden JSON node.
 */
using GameDataModel;
using LitJson;
using UnityEngine;

public class WalkGoldenJsonParserHelper : JsonParserHelper
{
    public WalkGoldenJsonParserHelper(JsonData dataToSearch)
    {
        this.dataToSearch = dataToSearch;
    }
}
