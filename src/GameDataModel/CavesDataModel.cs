/*
 * Holds cave definitions read from the "storage" section of the game JSON.
 * CavesDataModel.ParseData hands that section to CavesDataParser, which keeps only enabled entries
 * whose type is "Caves". It maps each one to a CavesData keyed by its integer ID.
 * CavesJsonParserHelper adds the reward and booster arrays, which are built from parallel JSON
 * arrays. Lookups then go through GetCave and Contains on the stored collection.
 */
using System;
using System.Collections.Generic;
using GameDataModel;
using LitJson;
using UnityEngine;

namespace GameDataModel
{
    [Serializable]
    public class CavesData : UnitDataObj
    {
        public int Market;
        public string View;
        public string Preview;
        public int StartLevel;
        public DictInt_Int Price;
        public DictInt_Int Requirements;
        public Award[] Award;
        public Booster[] Booster;

        public int Time;
        public int Visible;
        public int Capacity;
        public bool InfiniteCapacity;
        public bool Disappear;
        public string Title;

        /// <summary>
        /// CompletedRequirements, activeBooster and boostersUsed are not filled by CavesDataParser;
        /// they start at their default values after parsing.
        /// </summary>
        public Dictionary<int, int> CompletedRequirements;

        public Booster activeBooster;
        public Booster[] boostersUsed;
    }
}

namespace GameDataModel
{
    [Serializable]
    public class CavesDataCollection : SerializableDictionary<int, CavesData>
    {

    }
}

namespace GameDataModel
{
    public class CavesDataModel : BaseModel
    {
        public CavesDataCollection _cavesData;

        public int GetCount()
        {
            return _cavesData.Count;
        }

        public CavesData GetCave(int ID)
        {
            // The missing collection is only logged; the indexer on the next line still runs.
            if (_cavesData == null)
            {
                Debug.LogError("Error");
            }
            return _cavesData[ID];
        }

        public bool Contains(int ID)
        {
            if (_cavesData.ContainsKey(ID))
            {
                return true;
            }
            return false;
        }

        protected override void ParseData(JsonData jsonData)
        {
            // The field is cleared before parsing, so if the parser throws or returns null the
            // model holds null rather than the previous data.
            _cavesData = null;
            CavesDataParser parser = new CavesDataParser(jsonData["storage"]);
            _cavesData = parser.GetCavesData();
        }

        [ContextMenu("Test")]
        public void TestData()
        {
            CavesData cave = _cavesData[289];
            Debug.LogError(cave.View);
            Debug.LogError(cave.Price[27]);

            Debug.LogError("count " + GetCount());
        }
    }
}

public class CavesDataParser
{
    private JsonData jsonData;

    public CavesDataParser(JsonData jsonData)
    {
        this.jsonData = jsonData;
    }

    public GameDataModel.CavesDataCollection GetCavesData()
    {
        var ParsedData = new GameDataModel.CavesDataCollection();
        CavesJsonParserHelper parser = new CavesJsonParserHelper(jsonData);
        if (!parser.isDataValid(jsonData))
        {
            return null;
        }

        foreach (string key in jsonData.Keys)
        {
            JsonData value = jsonData[key];
            parser = new CavesJsonParserHelper(value);
            // Only entries whose "enabled" text is exactly "1" and whose "type" is "Caves" are
            // kept; the rest of "storage" holds other object types.
            bool isEnabled = value["enabled"].ToString() == "1";
            if (!isEnabled || value["type"].ToString() != "Caves")
                continue;

            var data = new GameDataModel.CavesData
            {
                ID = int.Parse(key),
                Market = parser.GetIntFromJson("market"),
                View = parser.GetStringFromJson("view"),
                Preview = parser.GetStringFromJson("preview"),
                StartLevel = parser.GetIntFromJson("start"),
                Price = parser.GetDictIntFromJson("price"),
                Requirements = parser.GetDictIntFromJson("requirements"),
                Award = parser.GetAwardsFromJson("award"),
                Booster = parser.GetBoostersFromJson("booster"),
                Time = parser.GetIntFromJson("timer"),
                Visible = parser.GetIntFromJson("visible"),
                Capacity = parser.GetIntFromJson("capacity"),
                InfiniteCapacity = parser.GetBoolFromJson("endlessCapacity"),
                Disappear = parser.GetBoolFromJson("disappears"),
                Title = parser.GetStringFromJson("title")
            };

            ParsedData.Add(int.Parse(key), data);
        }

        return ParsedData;
    }
}

public class CavesJsonParserHelper : JsonParserHelper
{
    public CavesJsonParserHelper(JsonData dataToSearch)
    {
        this.dataToSearch = dataToSearch;
    }

    public GameDataModel.Award[] GetAwardsFromJson(string key)
    {
        // The array length is taken from "material"; "count" and "percent" are read at the same
        // indices. For example, material [5,7], count [2,1] and percent [100,50] give two awards,
        // the first being 5/2/100.
        int count = dataToSearch[key]["material"].Count;
        var newArray = new GameDataModel.Award[count];
        for (int i = 0; i < count; i++)
        {
            newArray[i] = new GameDataModel.Award
            {
                material = int.Parse(dataToSearch[key]["material"][i].ToString()),
                count = int.Parse(dataToSearch[key]["count"][i].ToString()),
                percent = int.Parse(dataToSearch[key]["percent"][i].ToString())
            };
        }
        return newArray;
    }

    public GameDataModel.Booster[] GetBoostersFromJson(string key)
    {
        // Built the same way as the awards: three parallel arrays, sized by "material".
        int count = dataToSearch[key]["material"].Count;
        var newArray = new GameDataModel.Booster[count];
        for (int i = 0; i < count; i++)
        {
            newArray[i] = new GameDataModel.Booster
            {
                material = int.Parse(dataToSearch[key]["material"][i].ToString()),
                count = int.Parse(dataToSearch[key]["count"][i].ToString()),
                percent = int.Parse(dataToSearch[key]["percent"][i].ToString())
            };
        }
        return newArray;
    }
}
