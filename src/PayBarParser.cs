/*
 * Reads every entry of the paybar JSON into PayBarData with no filtering. It takes id from the key
 * and order and limit as ints. The borders are read through one PayBarParserHelper built on the
 * root.
 */
using GameDataModel;
using System.Collections.Generic;

public class PayBarParser
{
    private LitJson.JsonData jsonData;

    public PayBarParser(LitJson.JsonData jsonData)
    {
        this.jsonData = jsonData;
    }

    public List<PayBarData> GetPayBars()
    {
        List<PayBarData> resultDataSet = new List<PayBarData>();
        var parserHelper = new PayBarParserHelper(jsonData);

        // Returns null, not an empty list, when the root fails the validity check.
        if (!parserHelper.isDataValid(jsonData))
            return null;

        foreach (var key in jsonData.Keys)
        {
            var miniJasonData = jsonData[key];

            // A non-numeric key, order or limit throws FormatException, which stops the whole
            // list.
            PayBarData newData = new PayBarData()
            {
                id = int.Parse(key),
                order = int.Parse(miniJasonData["order"].ToString()),
                limit = int.Parse(miniJasonData["limit"].ToString()),
                borders = parserHelper.GetBorders(miniJasonData["borders"])
            };

            resultDataSet.Add(newData);
        }

        return resultDataSet;
    }
}
