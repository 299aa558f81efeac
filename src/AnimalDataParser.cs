/// <summary>
/// Builds an AnimalDataCollection from the storage JSON. It keeps only entries whose "enabled"
/// field prints as "1" and whose "type" is exactly "Animal". Each kept entry's key is parsed as an
/// int and used both as the AnimalData ID and as the dictionary key, so a key that is not numeric
/// throws FormatException. Scalar fields are read through an AnimalJsonParserHelper rebuilt around
/// each entry. "price" becomes a DictInt_Int, and Devel comes from the helper's GetDevelFromJson. A
/// root that fails isDataValid yields null rather than an empty collection.
/// </summary>
public class AnimalDataParser
{
    private LitJson.JsonData jsonData;

    public AnimalDataParser(LitJson.JsonData jsonData)
    {
        this.jsonData = jsonData;
    }

    public AnimalDataCollection GetAnimalsData()
    {
        AnimalDataCollection resultDataSet = new AnimalDataCollection();
        AnimalJsonParserHelper parserHelper = new AnimalJsonParserHelper(jsonData);

        if (!parserHelper.isDataValid(jsonData))
            return null;

        foreach (var key in jsonData.Keys)
        {
            var miniJasonData = jsonData[key];
            parserHelper = new AnimalJsonParserHelper(miniJasonData);

            bool isActive = miniJasonData["enabled"].ToString() == "1";
            if (!isActive || miniJasonData["type"].ToString() != "Animal")
                continue;

            GameDataModel.AnimalData newData = new GameDataModel.AnimalData()
            {
                ID = int.Parse(key),

                Base = parserHelper.GetIntFromJson("base"),
                BType = parserHelper.GetIntFromJson("btype"),
                Count = parserHelper.GetIntFromJson("count"),
                Duration = parserHelper.GetIntFromJson("duration"),
                Level = parserHelper.GetIntFromJson("level"),
                Market = parserHelper.GetIntFromJson("market"),
                PreView = parserHelper.GetStringFromJson("preview"),
                Price = parserHelper.GetDictIntFromJson("price"),
                Skip = parserHelper.GetIntFromJson("skip"),
                SpeedUp = parserHelper.GetIntFromJson("speedup"),
                Treasure = parserHelper.GetStringFromJson("treasure"),
                View = parserHelper.GetStringFromJson("view"),
                Visible = parserHelper.GetIntFromJson("visible"),
                Devel = parserHelper.GetDevelFromJson()
            };

            resultDataSet.Add(int.Parse(key), newData);
        }

        return resultDataSet;
    }
}
