/*
 * Converts the storage JSON object into a LampDataCollection, skipping every entry not enabled as
 * "1" or not of type "Lamp", and copying its text fields and visible flag.
 */
using GameDataModel;
using UnityEngine;

	public class LampDataParser   {
      private LitJson.JsonData lampJsonData;

    public LampDataParser(LitJson.JsonData jsonData) {
        lampJsonData = jsonData;
    }

    public LampDataCollection GetLampData()
    {
        LampDataCollection lampDataCollection = new LampDataCollection();
        LampJsonParserHelper helper = new LampJsonParserHelper(lampJsonData);

        // An invalid root yields null rather than an empty collection.
        if (!helper.isDataValid(lampJsonData)) {
            return null;
        }

        foreach (string key in lampJsonData.Keys){
            LitJson.JsonData value = lampJsonData[key];
            // A new helper per entry, so its lookups run against this entry's node instead of the
            // root.
            helper = new LampJsonParserHelper(value);
			bool dataEnabled = value["enabled"].ToString() == "1";
			if(!dataEnabled || value["type"].ToString() != "Lamp")
                continue;

            LampData data = new LampData()
            {
                ID = int.Parse(key),
                Description = helper.GetStringFromJson("description"),
                Preview = helper.GetStringFromJson("preview"),
                Title = helper.GetStringFromJson("title"),
                Treasure = helper.GetStringFromJson("treasure"),
                View = helper.GetStringFromJson("view"),
                Visible = helper.GetIntFromJson("visible"),
            };


            // The parsed key is both ID and dictionary key; a non-numeric key throws
            // FormatException.
            lampDataCollection.Add(int.Parse(key), data);
        }

        return lampDataCollection;
    } 
}
