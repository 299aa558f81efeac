/*
 * Builds WatchAddData for every Advertising entry of a storage object. Other types are skipped,
 * and no enabled flag is read. Each key under reward.items becomes one Pool, whose materials come
 * from the array stored under that key.
 */
using GameDataModel;
using LitJson;

public class WatchAddDataParser
{
    private JsonData watchAddData;

    public WatchAddDataParser(JsonData jsonData)
    {
        this.watchAddData = jsonData;
    }

    public WatchAddDataCollection GetWatchAddData()
    {
        WatchAddDataCollection tCollection = new WatchAddDataCollection();

        // Used only to validate the whole object; entries are then read directly from the
        // JsonData.
        WatchAddDataParserHelper parserHelper = new WatchAddDataParserHelper(watchAddData);
        if (!parserHelper.isDataValid(watchAddData))
            return null;

        foreach (var key in watchAddData.Keys)
        {
            JsonData jsonTrData = watchAddData[key];

            if (jsonTrData["type"].ToString() != ObjectType.Advertising.ToString())
                continue;

            WatchAddData watchAdd = new WatchAddData();

            watchAdd.ID = int.Parse(key);

            foreach(var items in jsonTrData["reward"]["items"].Keys)
            {
                watchAdd.currentPools.Add(GetPoolList(jsonTrData["reward"]["items"][items]));
            }

            tCollection.Add(int.Parse(key), watchAdd);
        }
        return tCollection;
    }

    /// <summary>
    /// Maps each array element to a PoolMaterial: material to SID, max to MaxDropPerDayAmount,
    /// count.to to MaxOnceDrop, count.from to MinOnceDrop and percent to PercentDropChance.
    /// Example: {material:5, max:10, count:{from:1,to:3}, percent:40} gives (5, 10, 3, 1, 40).
    /// </summary>
    private Pool GetPoolList(JsonData jsonData)
    {
        Pool tmpPool = new Pool();

        for (int i = 0; i < jsonData.Count; i++)
        {
           tmpPool.poolMaterials.Add(new PoolMaterial(
                int.Parse(jsonData[i]["material"].ToString()),
                int.Parse(jsonData[i]["max"].ToString()),
                int.Parse(jsonData[i]["count"]["to"].ToString()),
                int.Parse(jsonData[i]["count"]["from"].ToString()),
                int.Parse(jsonData[i]["percent"].ToString())
            ));
        }

        return tmpPool;
    }
}
