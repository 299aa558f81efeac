/*
 * Maps object IDs from the "storage" section to ChangerData, which holds a replacement SID and a
 * needChange flag. ChangerDataParser keeps only enabled entries of type "Changer". GetChanger
 * returns null and logs when the collection is unset or the SID is absent, so callers must handle
 * null.
 */
using System;
using System.Linq;
using GameDataModel;
using LitJson;

namespace GameDataModel
{
    [Serializable]
    public class ChangerData
    {
        public int newSID;
        public bool needChange;
    }
}

namespace GameDataModel
{
    [Serializable]
    public class ChangerDataCollection : SerializableDictionary<int, ChangerData>
    {

    }
}

public class ChangerDataModel : BaseModel
{
    public GameDataModel.ChangerDataCollection ChangersData;

    public ChangerData GetChanger(int SID)
    {
        return HaveErrors(SID) ? null : ChangersData[SID];
    }
    
    /// <summary>
    /// Returns true for the two cases GetChanger cannot index: no parsed collection, or an unknown
    /// SID. Each case is logged at its own color.
    /// </summary>
    private bool HaveErrors(int SID)
    {
        if (ChangersData == null)
        {
            CustomLogger.DebugLogger.Error(this, "Hut data is null!", CustomLogger.LogColor.White);
            return true;
        }

        if (!ChangersData.Keys.Contains(SID))
        {
            CustomLogger.DebugLogger.Error(this, "Current SID not found in ChangersData keys! " + SID, CustomLogger.LogColor.Yellow);
            return true;
        }

        return false;
    }
    
    protected override void ParseData(LitJson.JsonData jsonData)
    {
        // Cleared first so that a failed or invalid parse leaves null, which HaveErrors then
        // reports on lookup.
        ChangersData = null;
        ChangerDataParser parser = new ChangerDataParser(jsonData["storage"]);
        ChangersData = parser.GetChangersData();
    }
}

public class ChangerDataParser
{
    private readonly JsonData jsonData;

    public ChangerDataParser(JsonData jsonData)
    {
        this.jsonData = jsonData;
    }

    public GameDataModel.ChangerDataCollection GetChangersData()
    {
        var parsedData = new GameDataModel.ChangerDataCollection();
        var parser = new ChangerParserHelper(jsonData);
        if (!parser.isDataValid(jsonData))
        {
            return null;
        }

        foreach (string key in jsonData.Keys)
        {
            var value = jsonData[key];
            bool isEnabled = value["enabled"].ToString() == "1";
            // Filtered before the helper is created, so skipped entries never get a parser.
            if (!isEnabled || value["type"].ToString() != "Changer")
            {
                continue;
            }

            parser = new ChangerParserHelper(value);
            var qData = new GameDataModel.ChangerData
            {
                newSID = parser.GetNewSID(),
                needChange = parser.GetBoolFromJson("needchange")
            };
            parsedData.Add(int.Parse(key), qData);
        }
        return parsedData;
    }

    private class ChangerParserHelper : JsonParserHelper
    {
        public ChangerParserHelper(JsonData dataToSearch)
        {
            this.dataToSearch = dataToSearch;
        }

        /// <summary>
        /// Returns 0 when "changeTo" or its "sid" key is missing, or when sid is empty text;
        /// otherwise the text must parse as an int. Callers therefore see 0 for "no target".
        /// </summary>
        public int GetNewSID()
        {
            if (!dataToSearch.Keys.Contains("changeTo") || !dataToSearch["changeTo"].Keys.Contains("sid"))
            {
                return 0;
            }
            
            JsonData newJsonData = dataToSearch["changeTo"]["sid"];
            return newJsonData != null && !string.IsNullOrEmpty(newJsonData.ToString()) 
                ? int.Parse(newJsonData.ToString()) : 0;
        }
    }
}
