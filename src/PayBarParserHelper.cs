/*
 * Helper for pay bar JSON that pairs border thresholds with their rewards and turns reward objects
 * into int-to-int maps.
 */
using GameDataModel;
using System.Collections.Generic;

public class PayBarParserHelper : JsonParserHelper
{
    public PayBarParserHelper(LitJson.JsonData dataToSearch) : base()
    {
        this.dataToSearch = dataToSearch;
    }

    /// <summary>
    /// The "value" and "reward" arrays are matched by index, so value [100, 500] with reward
    /// [{"3":"10"},{"3":"40"}] yields borders 100 with {3:10} and 500 with {3:40}. The reward array
    /// therefore needs at least as many items as value.
    /// </summary>
    public List<PayBorderData> GetBorders(LitJson.JsonData jsonBorders)
    {
        List<PayBorderData> ret = new List<PayBorderData>();
        LitJson.JsonData borders = jsonBorders["value"];
        LitJson.JsonData rewards = jsonBorders["reward"];

        for (int i = 0, len = borders.Count; i < len; i++)
        {
            PayBorderData border = new PayBorderData();
            border.payed = int.Parse(borders[i].ToString());
            border.rewards = GetDictIntFromJson(rewards[i]);
            ret.Add(border);
        }

        return ret;
    }
    /// <summary>
    /// Takes the node to read as an argument rather than using dataToSearch. Keys go through
    /// int.Parse and values through StringToInt.
    /// </summary>
    public DictInt_Int GetDictIntFromJson(LitJson.JsonData dataToSearch) // CHECKED
    {
        DictInt_Int ret = new DictInt_Int();
        foreach (string valueKey in dataToSearch.Keys)
        {
            string test = dataToSearch[valueKey].ToString();
            ret.Add(int.Parse(valueKey), StringToInt(dataToSearch[valueKey].ToString()));
        }
        return ret;
    }
}
