/*
 * Converts the "storage" JSON section into a SingledecorDataCollection, keeping entries that are
 * both enabled ("1") and of an allowed type. Each kept entry gets a helper bound to it, which
 * reads the devel data, price, count on the map and upgrade-deletion flag; the entry is stored
 * under its numeric key.
 */
using GameDataModel;
using LitJson;
using System.Linq;

public class SingledecorJsonParserHelper : JsonParserHelper
{
    public SingledecorJsonParserHelper(JsonData dataToSearch)
    {
        this.dataToSearch = dataToSearch;
    }
}
public class SingledecorDataParser
{
    private JsonData singledecorJsonData;
    /// <summary>
    /// Type names are matched exactly and case-sensitively against the entry's "type".
    /// </summary>
    private string[] allowTypes = new string[] { "Singledecor", "Fair"};
    public SingledecorDataParser(JsonData jsonData)
    {
        singledecorJsonData = jsonData;
    }

    public SingledecorDataCollection GetSingledecorData()
    {
        SingledecorDataCollection singledecorsData = new SingledecorDataCollection();
        SingledecorJsonParserHelper singledecorJsonHelper = new SingledecorJsonParserHelper(singledecorJsonData);
        // A failed check rejects the whole section with null rather than an empty collection.
        if (!singledecorJsonHelper.isDataValid(singledecorJsonData))
        {
            return null;
        }
        foreach (string currentKey in singledecorJsonData.Keys)
        {
            JsonData currentData = singledecorJsonData[currentKey];
            singledecorJsonHelper = new SingledecorJsonParserHelper(currentData);
            bool isEnabled = (currentData["enabled"].ToString() == ("1"));
            string type = currentData["type"].ToString();
            // Both tests must pass, so a disabled "Fair" entry or an enabled entry of another type
            // is skipped.
            if ((!isEnabled)||(!allowTypes.Contains(type)))
            {
                continue;
            }
            var currentSingledecorData = new SingledecorData();
            currentSingledecorData.ID = int.Parse(currentKey);
            currentSingledecorData.Devel = singledecorJsonHelper.GetDevelFromJson();
            currentSingledecorData.Price = singledecorJsonHelper.GetDictIntFromJson("price");
            currentSingledecorData.CountOnMap = singledecorJsonHelper.GetIntFromJson("countonmap");
            currentSingledecorData.deleteAfterUpgrade = singledecorJsonHelper.GetBoolFromJson("deleteAfterUpgrade");
            singledecorsData.Add(int.Parse(currentKey), currentSingledecorData);
        }
        return singledecorsData;
    }
}
