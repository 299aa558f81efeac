/*
 * Turns a storage JSON object into WalkGoldenData keyed by ID. Only entries whose enabled field
 * reads "1" and whose type is ObjectType.Walkgolden are kept. Each kept entry is copied field by
 * field through a helper rebound to that entry. If validation of the whole object fails, the
 * method returns null.
 */
using GameDataModel;
using LitJson;

public class WalkGoldenDataParser
{
    private JsonData jsonData;
    public WalkGoldenDataParser(JsonData jsonData)
    {
        this.jsonData = jsonData;
    }

    public WalkGoldenDataCollection GetWalkGoldenData()
    {
        WalkGoldenDataCollection tCollection = new WalkGoldenDataCollection();
        WalkGoldenJsonParserHelper parserH = new WalkGoldenJsonParserHelper(jsonData);
        if (!parserH.isDataValid(jsonData))
            return null;

        foreach (var key in jsonData.Keys)
        {
            JsonData jsonTrData = jsonData[key];
            parserH = new WalkGoldenJsonParserHelper(jsonTrData);

            // The comparison is on text, so an enabled value such as "true" or 2 counts as
            // disabled.
            bool isEnable = (jsonTrData["enabled"].ToString() == "1");
            if (!isEnable || jsonTrData["type"].ToString() != ObjectType.Walkgolden.ToString())
                continue;

            WalkGoldenData wgData = new WalkGoldenData();

            // Keys must be integer strings; int.Parse throws on any other key, both here and when
            // the entry is added.
            wgData.ID = int.Parse(key);
            wgData.Base = parserH.GetIntFromJson("base");
            wgData.Capacity = parserH.GetIntFromJson("capacity");
            wgData.Experience = parserH.GetIntFromJson("experience");
            wgData.Level = parserH.GetIntFromJson("level");
            wgData.Preview = parserH.GetStringFromJson("preview");
            // This lookup and the ones around it read the helper bound to the current entry, not
            // the whole object.
            wgData.Price = parserH.GetDictIntFromJson("price");
            wgData.Shake = parserH.GetStringFromJson("shake");
            wgData.Skip = parserH.GetIntFromJson("skip");
            wgData.Time = parserH.GetIntFromJson("time");
            wgData.Treasure = parserH.GetStringFromJson("treasure");
            wgData.View = parserH.GetStringFromJson("view");
            wgData.Visible = parserH.GetIntFromJson("visible");
            wgData.SpeedUp = parserH.GetIntFromJson("speedup");

            tCollection.Add(int.Parse(key), wgData);
        }
        return tCollection;
    }

}
