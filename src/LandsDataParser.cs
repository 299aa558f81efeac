/*
 * Builds a LandsDataCollection from the storage JSON object, keeping entries enabled as "1" with
 * type "Lands", and filling each record's lists, texts, flags and shop table through a helper
 * bound to that entry.
 */
using GameDataModel;
using UnityEngine;

public class LandsDataParser  {
     private LitJson.JsonData jsonData;

    public LandsDataParser(LitJson.JsonData jsonData) {
        this.jsonData = jsonData;
    }

    public LandsDataCollection GetLandsData()
    {
        LandsDataCollection landsDataCollection = new LandsDataCollection();
        LandsJsonParserHelper helper = new LandsJsonParserHelper(jsonData);

        // Null, not an empty collection, is returned when the root fails validation.
        if (!helper.isDataValid(jsonData)) {
            return null;
        }

        foreach (string key in jsonData.Keys){
            LitJson.JsonData value = jsonData[key];
            helper = new LandsJsonParserHelper(value);
			// The enabled test requires the exact string "1"; any other value, including "2",
			// drops the entry.
			bool dataEnabled = value["enabled"].ToString() == "1";
			if(!dataEnabled || value["type"].ToString() != "Lands")
                continue;

             // Shop comes from GetShop, which reads the entry's "shop" node directly, so every
             // kept land needs one.
             LandsData data = new LandsData()
            {
                ID = int.Parse(key),
                Cookie = helper.GetListIntFromJson("cookie"),
                Description = helper.GetStringFromJson("description"),
                Preview = helper.GetStringFromJson("preview"),
                Techno = helper.GetListIntFromJson("techno"),
                Title = helper.GetStringFromJson("title"),
                Treasure = helper.GetStringFromJson("treasure"),
                View = helper.GetStringFromJson("view"),
                Visible = helper.GetIntFromJson("visible"),
                Ttechno = helper.GetIntFromJson("ttechno"),
                Shop = helper.GetShop()
            };
            landsDataCollection.Add(int.Parse(key), data);
        }
     
        return landsDataCollection;
    }
}
