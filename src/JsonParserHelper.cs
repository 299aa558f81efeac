/*
 * Base for parsers that read values from one LitJson node, held in dataToSearch, which a subclass
 * sets before any getter runs. Most getters first check the key with IsValidKeyInJson and return a
 * default (null, 0, false, empty string or empty collection) when it is missing, null or empty.
 * StringToInt turns empty values into 0 but lets int.Parse throw on other text. The devel getters
 * detect one of two layouts and build DevelData step by step, and the floor getters map entries
 * with JsonMapper, then rebuild dictionary fields by hand, dropping failed entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class JsonParserHelper
{
    /// <summary>
    /// The JSON node every getter reads; if it is null, the getters throw.
    /// </summary>
    public LitJson.JsonData dataToSearch;

    protected JsonParserHelper() {}

    /// <summary>
    /// Returns null without "devel". A devel.obj child marks the old layout, where obj, req, rew
    /// and craft each sit under devel and are keyed by step. Otherwise the new layout is used,
    /// where devel holds steps "1", "2" and so on, each with its own obj, req, rew and craft.
    /// </summary>
    public virtual GameDataModel.DevelData GetDevelFromJson()
    {
        if (!IsDataToSearchValid("devel"))
        {
            return null;
        }
        if (IsDataToSearchValid("devel", "obj"))
        {
            return GetDevelOldTransferProtocol();
        }
        else
        {
            return GetDevelNewTransferProtocol();
        }
    }

    /// <summary>
    /// Steps come out in the key order of each section, and the lists are filled separately, so
    /// Obj[i], Req[i] and Rew[i] line up only when each section has the same steps and no req or
    /// rew entry fails.
    /// </summary>
    private GameDataModel.DevelData GetDevelOldTransferProtocol()
    {
        GameDataModel.DevelData develData = new GameDataModel.DevelData();

        foreach (string key in dataToSearch["devel"]["obj"].Keys)
        {
            // Each step's map goes from numeric key to count, with empty values read as 0; a bad
            // key or value throws out of the whole method, as this loop has no catch.
            DictInt_Int tempDic = new DictInt_Int();
            foreach (string key2 in dataToSearch["devel"]["obj"][key].Keys)
            {
                tempDic.Add(int.Parse(key2), StringToInt(dataToSearch["devel"]["obj"][key][key2].ToString()));
            }
            develData.Obj.Add(tempDic);
        }

        foreach (string key in dataToSearch["devel"]["req"].Keys)
        {
            // A req entry that JsonMapper cannot map is logged and skipped, so later entries shift
            // down one index.
            try
            {
                string json = dataToSearch["devel"]["req"][key].ToJson();
                GameDataModel.Require obj = LitJson.JsonMapper.ToObject<GameDataModel.Require>(json);
                develData.Req.Add(obj);
            }
            catch
            {
                Debug.LogError("Something go Wrong");
            }
        }

        // One try covers the whole rew loop, so a bad entry stops the remaining ones, while steps
        // already added stay.
        try
        {
            foreach (string key in dataToSearch["devel"]["rew"].Keys)
            {
                DictInt_Int tempDic = new DictInt_Int();
                foreach (string key2 in dataToSearch["devel"]["rew"][key].Keys)
                {
                    tempDic.Add(int.Parse(key2), StringToInt(dataToSearch["devel"]["rew"][key][key2].ToString()));
                }
                develData.Rew.Add(tempDic);
            }
        }
        catch
        {
            Debug.LogError("Something go Wrong");
        }

        // craft is optional; an array value is keyed by position, so [4, 6] becomes {0: 4, 1: 6},
        // while an object keeps its own numeric keys.
        if (dataToSearch["devel"].Keys.Contains("craft"))
        {
            foreach (string key in dataToSearch["devel"]["craft"].Keys)
            {
                DictInt_Int tempDic = new DictInt_Int();

                if (dataToSearch["devel"]["craft"][key].IsArray)
                {
                    for (int i = 0; i < dataToSearch["devel"]["craft"][key].Count; i++)
                    {
                        tempDic.Add(i, StringToInt(dataToSearch["devel"]["craft"][key][i].ToString()));
                    }
                }
                else
                {
                    foreach (string key2 in dataToSearch["devel"]["craft"][key].Keys)
                    {
                        tempDic.Add(int.Parse(key2), StringToInt(dataToSearch["devel"]["craft"][key][key2].ToString()));
                    }
                }
                // Craft is keyed by the step key itself, not by position as Obj, Req and Rew are.
                develData.Craft.Add(int.Parse(key), tempDic);
            }
        }
        return develData;
    }

    /// <summary>
    /// Finds the last of the consecutive step keys "1" to "99", so keys "1", "2" and "4" give two
    /// steps, and "4" is never read.
    /// </summary>
    private GameDataModel.DevelData GetDevelNewTransferProtocol()
    {
        GameDataModel.DevelData develData = new GameDataModel.DevelData();
        int maxStepCount = 0;
        for (int i = 1;  i < 100;  i++)
        {
            if (!IsValidKeyInJson(dataToSearch["devel"], i.ToString()))
            {
                break;
            }
            maxStepCount = i;
        }

        for (int i = 1; i <= maxStepCount; i++)
        {
            string stepId = i.ToString();

            DictInt_Int tempDic = new DictInt_Int();
            // obj has no catch here either, so a malformed obj throws out of the method.
            foreach (string key2 in dataToSearch["devel"][stepId]["obj"].Keys)
            {
                tempDic.Add(int.Parse(key2), StringToInt(dataToSearch["devel"][stepId]["obj"][key2].ToString()));
            }
            develData.Obj.Add(tempDic);

            // A failed req or rew in one step is logged and skipped; Req and Rew then run shorter
            // than Obj, shifting the indices of later steps.
            try
            {
                string json = dataToSearch["devel"][stepId]["req"].ToJson();
                GameDataModel.Require obj = LitJson.JsonMapper.ToObject<GameDataModel.Require>(json);
                develData.Req.Add(obj);
            }
            catch
            {
                Debug.LogError("Something go Wrong");
            }

            try
            {
                tempDic = new DictInt_Int();
                foreach (string key2 in dataToSearch["devel"][stepId]["rew"].Keys)
                {
                    tempDic.Add(int.Parse(key2), StringToInt(dataToSearch["devel"][stepId]["rew"][key2].ToString()));
                }
                develData.Rew.Add(tempDic);
            }
            catch
            {
                Debug.LogError("Something go Wrong");
            }
 

            // Same array-or-object rule as the old layout, with the step number as the Craft key.
            if (dataToSearch["devel"][stepId].Keys.Contains("craft"))
            {
                tempDic = new DictInt_Int();
                if (dataToSearch["devel"][stepId]["craft"].IsArray)
                {
                    for (int j = 0; j < dataToSearch["devel"][stepId]["craft"].Count; j++)
                    {
                        tempDic.Add(j, StringToInt(dataToSearch["devel"][stepId]["craft"][j].ToString()));
                    }
                }
                else
                {
                    foreach (string key2 in dataToSearch["devel"][stepId]["craft"].Keys)
                    {
                        tempDic.Add(int.Parse(key2), StringToInt(dataToSearch["devel"][stepId]["craft"][key2].ToString()));
                    }
                }
                develData.Craft.Add(int.Parse(stepId), tempDic);
            }
        }
        return develData;

    }

    /// <summary>
    /// "" and null give 0 and "12" gives 12; other non-integer text, such as "1.5", makes int.Parse
    /// throw FormatException.
    /// </summary>
    protected int StringToInt(string s)
    {
        return string.IsNullOrEmpty(s) ? 0 : int.Parse(s);
    }

    /// <summary>
    /// Reads only obj and req, in the old per-section layout, into freshly made lists; there is no
    /// new-layout branch and no rew or craft.
    /// </summary>
    public virtual GameDataModel.RetentionDevelData GetRetentionDevelFromJson()
    {
        if (!IsDataToSearchValid("devel"))
        {
            return null;
        }
        GameDataModel.RetentionDevelData retentionDevelData = new GameDataModel.RetentionDevelData();
        retentionDevelData.Obj = new List<DictInt_Int>();
        foreach (string key in dataToSearch["devel"]["obj"].Keys)
        {
            DictInt_Int tempDic = new DictInt_Int();
            foreach (string key2 in dataToSearch["devel"]["obj"][key].Keys)
            {
                tempDic.Add(int.Parse(key2), StringToInt(dataToSearch["devel"]["obj"][key][key2].ToString()));
            }
            retentionDevelData.Obj.Add(tempDic);
        }

        retentionDevelData.Req = new List<GameDataModel.RetentionRequire>();
        foreach (string key in dataToSearch["devel"]["req"].Keys)
        {
            try
            {
                string json = dataToSearch["devel"]["req"][key].ToJson();
                GameDataModel.RetentionRequire obj = LitJson.JsonMapper.ToObject<GameDataModel.RetentionRequire>(json);
                retentionDevelData.Req.Add(obj);
            }
            catch
            {
                Debug.LogError("Something go Wrong");
            }
        }
        
        return retentionDevelData;
    }

    /// <summary>
    /// Maps each entry under "levels" to BFloorsLevels; one that throws anywhere in the block is
    /// logged and left out, so the list can be shorter than the entries.
    /// </summary>
    public virtual GameDataModel.BFloorsLevelsData GetBFloorsLevelsDataFromJson()
    {
        if (!IsDataToSearchValid("levels"))
        {
            return null;
        }
        GameDataModel.BFloorsLevelsData bFloorsLevelsData = new GameDataModel.BFloorsLevelsData();
        bFloorsLevelsData.BFloorsLevelsList = new List<GameDataModel.BFloorsLevels>();
        foreach (string key in dataToSearch["levels"].Keys)
        {
            try
            {
                string json = dataToSearch["levels"][key].ToJson();
                GameDataModel.BFloorsLevels obj = new GameDataModel.BFloorsLevels();
                // The skip the mapper produced is replaced, and the loop below fills it.
                obj = LitJson.JsonMapper.ToObject<GameDataModel.BFloorsLevels>(json);
                obj.skip = new DictInt_Int();
                foreach (string key2 in dataToSearch["levels"][key]["skip"].Keys)
                {
                    obj.skip.Add(int.Parse(key2), StringToInt(dataToSearch["levels"][key]["skip"][key2].ToString()));
                }
                bFloorsLevelsData.BFloorsLevelsList.Add(obj);
            }
            catch
            {
                Debug.LogError("Something go Wrong");
            }
        }
        return bFloorsLevelsData;
    }

    /// <summary>
    /// Flattens the items maps of every bonus entry of a tower entry into one items dictionary
    /// keyed by item ID; an entry that fails is logged and dropped.
    /// </summary>
    public virtual GameDataModel.HFloorsLevelsData GetHFloorsLevelsDataFromJson()
    {
        if (!IsDataToSearchValid("mtower"))
        {
            return null;
        }
        GameDataModel.HFloorsLevelsData hFloorsLevelsData = new GameDataModel.HFloorsLevelsData();
        hFloorsLevelsData.HFloorsLevelsList = new List<GameDataModel.HFloorsLevels>();
        foreach (string key in dataToSearch["mtower"].Keys)
        {
            try
            {
                string json = dataToSearch["mtower"][key].ToJson();
                GameDataModel.HFloorsLevels obj = new GameDataModel.HFloorsLevels();
                obj = LitJson.JsonMapper.ToObject<GameDataModel.HFloorsLevels>(json);
                obj.items = new DictInt_Int();
                foreach (string key2 in dataToSearch["mtower"][key]["bonus"].Keys)
                {
                    foreach (string key3 in dataToSearch["mtower"][key]["bonus"][key2]["items"].Keys)
                    {
                        obj.items.Add(int.Parse(key3), StringToInt(dataToSearch["mtower"][key]["bonus"][key2]["items"][key3].ToString()));
                    }
                }
                hFloorsLevelsData.HFloorsLevelsList.Add(obj);
            }
            catch
            {
                Debug.LogError("Something go Wrong");
            }
        }
        return hFloorsLevelsData;
    }

    public virtual GameDataModel.HFloorsKicksData GetHFloorsKicksFromJson()
    {
        if (!IsDataToSearchValid("mtower"))
        {
            return null;
        }
        GameDataModel.HFloorsKicksData hFloorsKicksData = new GameDataModel.HFloorsKicksData();
        hFloorsKicksData.HFloorsKicksList = new List<GameDataModel.HFloorsKicks>();
        foreach (string key in dataToSearch["mtower"].Keys)
        {
            try
            {
                GameDataModel.HFloorsKicks obj = new GameDataModel.HFloorsKicks();
                // The arrays are re-created for each key under kicks, so the ones kept are sized
                // by the last key's array. Each index then reads the material, count, kicks, buy,
                // bonus, order and limit arrays in parallel.
                foreach (string key2 in dataToSearch["mtower"][key]["type"]["kicks"].Keys)
                {
                    obj.material = new int[dataToSearch["mtower"][key]["type"]["kicks"][key2].Count];
                    obj.count = new int[dataToSearch["mtower"][key]["type"]["kicks"][key2].Count];
                    obj.kicks = new int[dataToSearch["mtower"][key]["type"]["kicks"][key2].Count];
                    obj.buy = new int[dataToSearch["mtower"][key]["type"]["kicks"][key2].Count];
                    obj.bonus = new string[dataToSearch["mtower"][key]["type"]["kicks"][key2].Count];
                    obj.order = new int[dataToSearch["mtower"][key]["type"]["kicks"][key2].Count];
                    obj.limit = new int[dataToSearch["mtower"][key]["type"]["kicks"][key2].Count];
                    for (int i = 0; i < dataToSearch["mtower"][key]["type"]["kicks"][key2].Count; i++) {
                        obj.material[i] = StringToInt(dataToSearch["mtower"][key]["type"]["kicks"]["material"][i].ToString());
                        obj.count[i] = StringToInt(dataToSearch["mtower"][key]["type"]["kicks"]["count"][i].ToString());
                        obj.kicks[i] = StringToInt(dataToSearch["mtower"][key]["type"]["kicks"]["kicks"][i].ToString());
                        obj.buy[i] = StringToInt(dataToSearch["mtower"][key]["type"]["kicks"]["buy"][i].ToString());
                        // bonus is kept as raw text, not parsed to an int.
                        obj.bonus[i] = dataToSearch["mtower"][key]["type"]["kicks"]["bonus"][i].ToString();
                        obj.order[i] = StringToInt(dataToSearch["mtower"][key]["type"]["kicks"]["order"][i].ToString());
                        // Without a limit array, limit stays 0 at every index.
                        if (dataToSearch["mtower"][key]["type"]["kicks"].Keys.Contains("limit"))
                        {
                            obj.limit[i] = StringToInt(dataToSearch["mtower"][key]["type"]["kicks"]["limit"][i].ToString());
                        }
                    }
                }
                hFloorsKicksData.HFloorsKicksList.Add(obj);
            }
            catch
            {
                Debug.LogError("Something go Wrong");
            }
        }
        return hFloorsKicksData;
    }

    /// <summary>
    /// Missing, null and empty values all give string.Empty, so callers cannot tell them apart.
    /// </summary>
    public virtual string GetStringFromJson(string key)
    {
        if (!IsDataToSearchValid(key))
        {
            return string.Empty;
        }
        return dataToSearch[key].ToString();
    }

    /// <summary>
    /// h fills y and w fills x; returns null when area is absent, and a non-numeric h or w throws.
    /// </summary>
    public virtual Area GetArea()
    {
        if (!IsDataToSearchValid("area"))
        {
            return null;
        }
        return new Area()
        {
            y = int.Parse(dataToSearch["area"]["h"].ToString()),
            x = int.Parse(dataToSearch["area"]["w"].ToString())
        };
    }

    /// <summary>
    /// Any nonzero integer is true, so "2" and "-1" give true, while "0" or a missing key gives
    /// false.
    /// </summary>
    public virtual bool GetBoolFromJson(string key)
    {
        if (!IsDataToSearchValid(key))
        {
            return false;
        }
        return GetIntFromJson(key).Equals(0) ? false : true;
    }
    
    /// <summary>
    /// A missing key or an empty value gives 0; otherwise the text is parsed, so "7" gives 7 and a
    /// non-integer throws.
    /// </summary>
    public virtual int GetIntFromJson(string key)
    {
        if (!dataToSearch.Keys.Contains(key))
        {
            return 0;
        }
        if (GetStringFromJson(key) == string.Empty) {
            return 0;
        }
        return int.Parse(GetStringFromJson(key));
    }

    /// <summary>
    /// The missing-key check happens inside GetStringFromJson; a negative number makes uint.Parse
    /// throw OverflowException.
    /// </summary>
    public virtual uint GetUIntFromJson(string key)
    {
        if (GetStringFromJson(key) == string.Empty)
        {
            return 0;
        }
        return uint.Parse(GetStringFromJson(key));
    }
    
    /// <summary>
    /// A missing or empty key returns a new empty list; otherwise the node is re-serialised and
    /// mapped by JsonMapper.
    /// </summary>
    public virtual List<string> GetListStringFromJson(string key)
    {
        List<string> result = new List<string>();
        if (IsDataToSearchValid(key))
        {
            result = LitJson.JsonMapper.ToObject<List<string>>(dataToSearch[key].ToJson());
        }
        return result;
    }
    
    public virtual List<int> GetListIntFromJson(string key)
    {
        List<int> result = new List<int>();
        if (IsDataToSearchValid(key))
        {
            result = LitJson.JsonMapper.ToObject<List<int>>(dataToSearch[key].ToJson());
        }
        return result;
    }
    
    public virtual DictString_String GetDictStringFromJson(string key)
    {
        DictString_String result = new DictString_String();
        if (IsDataToSearchValid(key))
        {
            result = LitJson.JsonMapper.ToObject<DictString_String>(dataToSearch[key].ToJson());
        }
        return result;
    }
    
    public virtual DictInt_Int GetDictIntFromJson(string key)
    {
        DictInt_Int result = new DictInt_Int();
        if (!IsDataToSearchValid(key))
        {
            return result;
        }

        // An array is handed to JsonMapper; an object is read key by key, parsing keys as ints and
        // empty values as 0, so {"3": "", "5": "2"} gives {3: 0, 5: 2}.
        if (dataToSearch[key].IsArray)
        {
            result = LitJson.JsonMapper.ToObject<DictInt_Int>(dataToSearch[key].ToJson());
        }
        else
        {
            foreach (string key2 in dataToSearch[key].Keys)
            {
                result.Add(int.Parse(key2), StringToInt(dataToSearch[key][key2].ToString()));
            }
        }
            
        return result;
    }

    /// <summary>
    /// Unlike the other getters, this does not check the key first, and each child must be an
    /// object with numeric keys.
    /// </summary>
    public virtual List<DictInt_Int> GetListDictIntFromJson(string keyToSearch)
    {
        List<DictInt_Int> result = new List<DictInt_Int>();
        foreach (string key in dataToSearch[keyToSearch].Keys)
        {
            DictInt_Int tempDic = new DictInt_Int();
            foreach (string key2 in dataToSearch[keyToSearch][key].Keys)
            {
                tempDic.Add(int.Parse(key2), StringToInt(dataToSearch[keyToSearch][key][key2].ToString()));
            }
            result.Add(tempDic);
        }
        return result;
    }

    /// <summary>
    /// Works like GetDictIntFromJson but keeps the keys as strings.
    /// </summary>
    public virtual DictString_Int GetDictString_IntFromJson(string key)
    {
        DictString_Int result = new DictString_Int();
        if (!IsDataToSearchValid(key))
        {
            return result;
        }
        if (dataToSearch[key].IsArray)
        {
            result = LitJson.JsonMapper.ToObject<DictString_Int>(dataToSearch[key].ToJson());
        }
        else
        {
            foreach (string key2 in dataToSearch[key].Keys)
            {
                result.Add(key2, StringToInt(dataToSearch[key][key2].ToString()));
            }
        }
        return result;
    }

    private bool IsDataToSearchValid(string key)
    {
        return IsValidKeyInJson(dataToSearch, key);
    }
    
    /// <summary>
    /// True only when key is valid at the top level and key2 is valid inside it.
    /// </summary>
    protected bool IsDataToSearchValid(string key, string key2)
    {
        if (!IsDataToSearchValid(key))
        {
            return false;
        }
        LitJson.JsonData dataByKey = dataToSearch[key];
        return IsValidKeyInJson(dataByKey, key2);
    }

    /// <summary>
    /// A key counts as valid when it is present, not null and does not render to an empty string,
    /// so "" is treated as missing while 0 is valid.
    /// </summary>
    protected bool IsValidKeyInJson(LitJson.JsonData json, string key)
    {
        if (!json.Keys.Contains(key))
        {
            return false;
        }
        if (json[key] == null)
        {
            return false;
        }
        return !string.IsNullOrEmpty(json[key].ToString()) ? true : false;
    }

    /// <summary>
    /// Logs a distinct error for null, empty-string and zero-count data before returning false.
    /// </summary>
    public bool isDataValid(LitJson.JsonData data)
    {
        bool check = true;
        if (data == null)
        {
            Debug.LogError("JSON is null");
            check = false;
        }
        else
        {
            if (data.ToString() == string.Empty)
            {
                Debug.LogError("JSON is empty string");
                check = false;
            }
            else
            {
                if (data.Count == 0)
                {
                    Debug.LogError("JSON is empty");
                    check = false;
                }
            }
        }
        return check;
    }
}
