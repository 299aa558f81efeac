/*
 * Helper over one quest node for fields that need more than the base getters: the world list,
 * material bonuses and reward units placed on a grid.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using static GameDataModel.QuestData;

public class QuestJsonParserHelper : JsonParserHelper
{
    public QuestJsonParserHelper(JsonData dataToSearch)
    {
        this.dataToSearch = dataToSearch;
    }
    
    /// <summary>
    /// The node comes in as a parameter that hides the field; a missing key logs an error and
    /// yields an empty list, which the model treats as available in every world.
    /// </summary>
    public List<int> GetDreamFromJson(JsonData dataToSearch, string dreamKey)
    {
        List<int> result = new List<int>();
        if (!dataToSearch.Keys.Contains(dreamKey))
        {
            Debug.LogError("No KEY [" + dreamKey + "] in json data");
            return result;
        }
        
        JsonData dreamData = dataToSearch[dreamKey];
        if (isDataValid(dreamData))
        {
            result = LitJson.JsonMapper.ToObject<List<int>>(dreamData.ToJson());
        }
        return result;
    }
    
    /// <summary>
    /// Reads bonus.materials as name-to-amount pairs; a value that fails to parse logs the raw JSON
    /// and keeps the pairs read before it.
    /// </summary>
    public DictString_Int GetBonusFromJson(JsonData dataToSearch, string bonusKey)
    {
        DictString_Int result = new DictString_Int();
        JsonData bonusData = dataToSearch[bonusKey];
        if (isDataValid(bonusData))
        {
            bonusData = bonusData["materials"];
            if (isDataValid(bonusData))
            {
                try {
                    foreach (string key in bonusData.Keys)
                    {
                        result.Add(key, int.Parse(bonusData[key].ToString()));
                    }
                }
                catch
                {
                    Debug.LogError("Broken bonus" + bonusData.ToJson());
                }
            }
        }
        return result;
    }

    /// <summary>
    /// sid, x and y are parallel arrays, so unit i gets SID sid[i] at grid cell (x[i], y[i]). An
    /// empty list comes back when the key, its value or sid is missing, and a short x or y array
    /// throws, as there is no catch.
    /// </summary>
    public List<RewardUnits> GetRewardUnits(string key)
    {
        var result = new List<RewardUnits>();
        if (!dataToSearch.Keys.Contains(key) || dataToSearch[key] == null || !dataToSearch[key].Keys.Contains("sid"))
        {
            return result;
        }

        var SIDsData = dataToSearch[key]["sid"];
        if (!isDataValid(SIDsData))
        {
            return result;
        }

        for (var i = 0; i < SIDsData.Count; i++)
        {
            var units = new RewardUnits
            {
                SID = int.Parse(SIDsData[i].ToString())
            };

            var x = int.Parse(dataToSearch[key]["x"][i].ToString());
            var y = int.Parse(dataToSearch[key]["y"][i].ToString());

            units.positionInGrid = new Vector2(x, y);
            
            result.Add(units);
        }
        
        return result;
    }
}
