/*
 * Stores one levels JSON node as dataToSearch for inherited lookups.
 */
using UnityEngine;

public class LevelsParserHelper : JsonParserHelper
{
    public LevelsParserHelper(LitJson.JsonData dataToSearch)
    {
        this.dataToSearch = dataToSearch;
    }
}
