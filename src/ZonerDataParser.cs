/*
 * Turns a storage JSON object into ZonerData keyed by ID, keeping only entries whose enabled field
 * reads "1" and whose type is ObjectType.Zoner. Each kept entry is read through a helper rebound
 * to that entry. The first helper only validates the whole object, and if that check fails the
 * method returns null.
 */
using GameDataModel;
using LitJson;

public class ZonerDataParser
{
    private JsonData zonerJsonData;

    public ZonerDataParser(JsonData jsonData)
    {
        zonerJsonData = jsonData;
    }

    public ZonerDataCollection GetZonerData()
    {
        ZonerDataCollection zCollection = new ZonerDataCollection();
        ZonerJsonParserHelper parserH = new ZonerJsonParserHelper(zonerJsonData);
        if (!parserH.isDataValid(zonerJsonData))
            return null;

        foreach (var key in zonerJsonData.Keys)
        {
            JsonData jsonTrData = zonerJsonData[key];
            parserH = new ZonerJsonParserHelper(jsonTrData);

            // The comparison is on text, so an enabled value such as "true" or 2 counts as
            // disabled.
            bool isEnable = (jsonTrData["enabled"].ToString() == "1");
            if (!isEnable || jsonTrData["type"].ToString() != ObjectType.Zoner.ToString())
                continue;

            ZonerData zData = new ZonerData();

            zData.ID = int.Parse(key);
            zData.Base = parserH.GetIntFromJson("base");
            zData.Shake = parserH.GetStringFromJson("shake");
            zData.Skip = parserH.GetIntFromJson("skip");
            zData.Time = parserH.GetIntFromJson("time");
            zData.Treasure = parserH.GetStringFromJson("treasure");
            zData.View = parserH.GetStringFromJson("view");
            zData.Visible = parserH.GetIntFromJson("visible");
            zData.ZoneSid = parserH.GetIntFromJson("zone");
            // Devel is read by the helper from the current entry, as are the fields above.
            zData.Devel = parserH.GetDevelFromJson();
            zCollection.Add(int.Parse(key), zData);
        }
        return zCollection;
    }
}
