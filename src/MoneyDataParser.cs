/*
 * Converts the "money" JSON object into a MoneyDataCollection keyed by each top-level key. Unlike
 * the other parsers it keeps disabled entries too and stores the flag in Enabled. Returns null if
 * the helper rejects the root.
 */
using GameDataModel;
using LitJson;

public class MoneyDataParser
{
    private JsonData moneyJsonData;

    public MoneyDataParser(JsonData jsonData)
    {
        moneyJsonData = jsonData;
    }

    public MoneyDataCollection GetMoneyData()
    {
        MoneyDataCollection moneyData = new MoneyDataCollection();

        MoneyJsonParserHelper helper = new MoneyJsonParserHelper(moneyJsonData);

        if (!helper.isDataValid(moneyJsonData))
            return null;

        foreach (var socialPlatformname in moneyJsonData.Keys)
        {
            var data = moneyJsonData[socialPlatformname];
            helper = new MoneyJsonParserHelper(data);
            
            MoneyData socPlatTemp = new MoneyData();
            // The JSON key becomes both the record's ID and its dictionary key.
            socPlatTemp.ID = socialPlatformname;
            socPlatTemp.DateTo = helper.GetIntFromJson("date_to");
            socPlatTemp.DateFrom = helper.GetIntFromJson("date_from");
            socPlatTemp.Social = helper.GetStringFromJson("social");
            socPlatTemp.Level = helper.GetListIntFromJson("level");
            socPlatTemp.CLevel = helper.GetIntFromJson("clevel");
            socPlatTemp.Duration = helper.GetIntFromJson("duration");
            int enabled = helper.GetIntFromJson("enabled"); 
            // Only 1 means enabled; 0 or any other integer gives false.
            socPlatTemp.Enabled = enabled == 1 ? true : false;
            moneyData.Add(socialPlatformname, socPlatTemp);
         }

        return moneyData;
    }
}
