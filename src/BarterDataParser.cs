/*
 * Builds a BarterDataCollection from the barter JSON, keyed by each entry's numeric key. Entries
 * whose "enabled" field does not print as "1" are skipped. Each kept entry reads time, level,
 * treasure and building as scalars, and its "items" and "outs" objects as int-to-int maps, through
 * a helper rebuilt for that entry. A root that fails isDataValid yields null.
 */
using GameDataModel;

public class BarterDataParser
{
    private LitJson.JsonData barterJsonData;

    public BarterDataParser(LitJson.JsonData jsonData)
    {
        barterJsonData = jsonData;
    }

    public BarterDataCollection GetBarterData()
    {
        BarterDataCollection resultDataSet = new BarterDataCollection();
        BarterJsonParserHelper parserHelper = new BarterJsonParserHelper(barterJsonData);

        if (!parserHelper.isDataValid(barterJsonData))
            return null;

        foreach (var key in barterJsonData.Keys)
        {
            LitJson.JsonData miniJasonData = barterJsonData[key];

            parserHelper = new BarterJsonParserHelper(miniJasonData);

            bool isActive = miniJasonData["enabled"].ToString() == "1";
            if (!isActive)
                continue;

            GameDataModel.BarterData newData = new GameDataModel.BarterData();

            newData.ID = int.Parse(key);
            newData.Time = parserHelper.GetIntFromJson("time");
            newData.Items = parserHelper.GetDictIntFromJson("items");
            newData.Treasure = parserHelper.GetStringFromJson("treasure");
            newData.Level = parserHelper.GetIntFromJson("level");
            newData.Outs = parserHelper.GetDictIntFromJson("outs");
            newData.Building = parserHelper.GetStringFromJson("building");

            // The key is parsed twice, once for ID and once as the dictionary key, and a
            // non-numeric key throws FormatException.
            resultDataSet.Add(int.Parse(key), newData);
        }

        return resultDataSet;
    }
}
