/*
 * Turns a storage JSON object into TravelData keyed by sid. Each entry whose type is
 * ObjectType.Lands is read field by field through a helper bound to that entry, and its
 * androidTime object supplies begin and end. Entries of other types are skipped, and no enabled
 * flag is checked. The method returns null when the first helper's validation of the whole object
 * fails.
 */
using GameDataModel;
using LitJson;

public class TravelDataParser
{
    private JsonData TravelJsonData;

    private const string TIME_OBJ = "androidTime";

    public TravelDataParser(JsonData jsonData)
    {
        TravelJsonData = jsonData;
    }

    public TravelDataCollection GetTravelData()
    {
        TravelDataCollection tCollection = new TravelDataCollection();
        // This first helper only validates the whole object; it is rebound to each entry below so
        // that its lookups read that entry.
        TravelJsonParserHelper parserH = new TravelJsonParserHelper(TravelJsonData);
        if (!parserH.isDataValid(TravelJsonData))
            return null;

        foreach (var key in TravelJsonData.Keys)
        {
            JsonData jsonTrData = TravelJsonData[key];
            parserH = new TravelJsonParserHelper(jsonTrData);

            if (jsonTrData["type"].ToString() != ObjectType.Lands.ToString())
                continue;

            TravelData tData = new TravelData();
            // Keys must be integer strings; int.Parse throws on any other key, both here and when
            // the entry is added.
            tData.sid = int.Parse(key);
            tData.title = parserH.GetStringFromJson("title");
            tData.description = parserH.GetStringFromJson("description");
            tData.Level = parserH.GetIntFromJson("level");
            tData.Charge = parserH.GetDictIntFromJson("charge");
            tData.LandType = (LandType)parserH.GetIntFromJson("landType");

            // Every Lands entry needs an androidTime object. A missing begin or end field gives 0
            // through GetInt.
            JsonData timeData = jsonTrData[TIME_OBJ];
            tData.timeStart = timeData.GetInt("begin");
            tData.timeEnd = timeData.GetInt("end");

            tCollection.Add(int.Parse(key), tData);
        }
        return tCollection;
    }
}
