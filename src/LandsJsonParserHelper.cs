/*
 * Adds shop parsing to the lands helper, turning an entry's nested shop object into integer
 * dictionaries.
 */
using UnityEngine;
using GameDataModel;

public class LandsJsonParserHelper : JsonParserHelper
{
    public LandsJsonParserHelper(LitJson.JsonData dataToSearch)
    {
        this.dataToSearch = dataToSearch;
    }

    public DictInt_DictIntInt GetShop()
    {
        DictInt_DictIntInt dict = new DictInt_DictIntInt();

        foreach (string key in dataToSearch["shop"].Keys)
        {
            DictInt_Int dictD = new DictInt_Int();
            foreach (string keyD in dataToSearch["shop"][key].Keys)
            {
                // Only inner keys whose value prints as "1" are kept, and "s" is skipped;
                // {"2":{"10":1,"11":0,"s":1}} becomes {2:{10:1}}.
                if ((dataToSearch["shop"][key][keyD].ToString() == "1") && (keyD != "s"))
                {
                    dictD.Add(int.Parse(keyD), 1);
                }
            }
            dict.Add(int.Parse(key), dictD);
        }

        return dict;
    }
}
