/*
 * Points the shared JsonParserHelper at an advertising JSON node.
 */
using GameDataModel;
using LitJson;
using UnityEngine;

public class WatchAddDataParserHelper : JsonParserHelper
{
    public WatchAddDataParserHelper(JsonData dataToSearch)
    {
        this.dataToSearch = dataToSearch;
    }
}
