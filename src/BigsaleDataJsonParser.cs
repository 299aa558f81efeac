/*
 * Turns the "bigsale" JSON object into an array of BigsaleData, one per enabled sale, sorted by
 * sale key. Each top-level key is a sale ID. A fresh QuestJsonParserHelper is built over each
 * nested object (the sale, its "unlock" block, each element of "items"), so the Get*FromJson calls
 * read from that object. Returns null when the helper's validity check rejects the root.
 */
using System.Linq;
using GameDataModel;
using LitJson;

public class BigsaleDataJsonParser
{
    private JsonData actionsJsonData;

    public BigsaleDataJsonParser(JsonData jsonData)
    {
        actionsJsonData = jsonData;
    }

    public BigsaleData[] GetBigsaleData()
    {
        // Starts empty and grows by one slot per kept sale, so the result is an empty array, not
        // null, when no sale is enabled.
        BigsaleData[] bigsaleData = new BigsaleData[0];

        QuestJsonParserHelper helper = new QuestJsonParserHelper(actionsJsonData);

        if (!helper.isDataValid(actionsJsonData))
            return null;

        foreach (var saleId in actionsJsonData.Keys)
        {
            var data = actionsJsonData[saleId];
            helper = new QuestJsonParserHelper(data);
            // Only the text "1" counts as enabled; any other value skips the sale.
            bool active = data["enabled"].ToString() == "1" ? true : false;

            if (!active)
                continue;

            BigsaleData saleData = new BigsaleData();
            saleData.ID = saleId;
            saleData.order = helper.GetIntFromJson("order");
            saleData.title = helper.GetStringFromJson("title");
            saleData.personageID = helper.GetIntFromJson("image");
            saleData.startTime = helper.GetIntFromJson("time");
            saleData.duration = helper.GetIntFromJson("duration");
            // Rebinding the helper here makes the next three reads come from the nested "unlock"
            // object instead of the sale itself.
            helper = new QuestJsonParserHelper(data["unlock"]);
            saleData.unlockQuest = helper.GetIntFromJson("quest");
            saleData.unlockLevel = helper.GetIntFromJson("level");
            saleData.levelTo = helper.GetIntFromJson("lto");
            saleData.items = new System.Collections.Generic.List<BigsaleItemData>();

            for(int itemIndex = 0; itemIndex < data["items"].Count; itemIndex++)
            {
                // Each element of the "items" array gets its own helper; its "items" field is read
                // as an int-to-int dictionary.
                helper = new QuestJsonParserHelper(data["items"][itemIndex]);
                BigsaleItemData bigsaleItem = new BigsaleItemData();
                bigsaleItem.sid = helper.GetIntFromJson("sID");
                bigsaleItem.count = helper.GetIntFromJson("c");
                bigsaleItem.priceOld = helper.GetIntFromJson("po");
                bigsaleItem.priceNew = helper.GetIntFromJson("pn");
                bigsaleItem.items = helper.GetDictIntFromJson("items");
                saleData.items.Add(bigsaleItem);
            }

            System.Array.Resize(ref bigsaleData, bigsaleData.Length + 1);
            bigsaleData[bigsaleData.Length - 1] = saleData;
        }

        // IDs compare as strings, so "10" sorts before "2".
        bigsaleData = bigsaleData.OrderBy(i => i.ID).ToArray();
        return bigsaleData;
    }
}
