/*
 * Adds to the shared helper a reader for the social object of an update entry.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using GameDataModel;

public class UpdateJsonParserHelper : JsonParserHelper
{
    public UpdateJsonParserHelper(JsonData dataToSearch)
    {
        this.dataToSearch = dataToSearch;
    }
    /// <summary>
    /// Collects only the keys of the social object and ignores its values. It returns an empty list
    /// when the object is absent, so callers never receive null.
    /// </summary>
    public List<string> GetSocial()
    {
        List<string> list = new List<string>();
        if (dataToSearch.Keys.Contains("social"))
        {
            foreach (string keyQ in dataToSearch["social"].Keys)
            {
                list.Add(keyQ);
            }
        }
        return list;
    }
}
