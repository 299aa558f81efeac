/*
 * Turns a storage JSON object into TributeData keyed by ID, keeping only enabled entries of the
 * Tribute type. Each kept entry is read through a helper rebound to that entry. The helper built
 * first only validates the whole object, and if that check fails the method returns null.
 */
using GameDataModel;
using LitJson;

public class TributeDataParser
{
    private JsonData TributeJsonData;

    public TributeDataParser(JsonData jsonData)
    {
        TributeJsonData = jsonData;
    }

    public TributeDataCollection GetTributeData()
    {
        TributeDataCollection tCollection = new TributeDataCollection();
        TributeJsonParserHelper parserH = new TributeJsonParserHelper(TributeJsonData);
        if (!parserH.isDataValid(TributeJsonData))
            return null;

        foreach (var key in TributeJsonData.Keys)
        {
            JsonData jsonTrData = TributeJsonData[key];
            parserH = new TributeJsonParserHelper(jsonTrData);

            //code below means only entries with key "enabled":"1" in our JsonData are parsed!
            bool isEnable =  jsonTrData["enabled"].ToString() == "1";
            // Entries of any other type are skipped, even when they are enabled.
            if ( !isEnable || (jsonTrData["type"].ToString() != ObjectType.Tribute.ToString() && jsonTrData["type"].ToString() != ObjectType.Tribute.ToString())  )
                continue;

            TributeData tData = new TributeData();

            // The key must be an integer string; it is parsed again when the entry is added.
            tData.ID = int.Parse(key);
            tData.Devel = parserH.GetDevelFromJson();
            tData.Price = parserH.GetDictIntFromJson("price");
            tData.CountOnMap = parserH.GetIntFromJson("countonmap");
            tData.Time = parserH.GetIntFromJson("time");

            tData.Treasure = parserH.GetStringFromJson("treasure");
            
            tCollection.Add(int.Parse(key), tData);
        }
        return tCollection;
    }
}
