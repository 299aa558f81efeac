/*
 * Picks bank offers out of the storage JSON and returns them as BankItemData sorted by price,
 * highest first. An entry is kept only when "enabled" and "visible" both print as "1" and "type"
 * is Coins, Reals or Sets. Its key becomes Sid, and the remaining fields are read through a helper
 * rebuilt for each entry. The number of kept offers is written to the NGUI debug log before
 * sorting.
 */
using GameDataModel;
using System;
using System.Collections.Generic;
using System.Linq;

public class BankItemDataParser
{
    private LitJson.JsonData bankItemJsonData;

    public BankItemDataParser(LitJson.JsonData jsonData)
    {
        bankItemJsonData = jsonData;
    }

    public List<BankItemData> GetBankItemData()
    {
        List<BankItemData> resultDataSet = new List<BankItemData>();
        BankItemJsonParserHelper parserHelper = new BankItemJsonParserHelper(bankItemJsonData);

        if (!parserHelper.isDataValid(bankItemJsonData))
            return null;

        foreach (var key in bankItemJsonData.Keys)
        {
            var miniJasonData = bankItemJsonData[key];
            parserHelper = new BankItemJsonParserHelper(miniJasonData);
            bool isActive = miniJasonData["enabled"].ToString() == "1";
            bool isAlwaysVisible = miniJasonData["visible"].ToString() == "1";
            // The type match is exact and case-sensitive, so an entry typed "coins" is dropped.
            bool hasRequiredType = new[] { "Coins", "Reals", "Sets" }.Contains(miniJasonData["type"].ToString());

            if (!isActive || !isAlwaysVisible || !hasRequiredType)
                continue;

            BankItemData newData = new BankItemData();
            newData.Sid = int.Parse(key);

            newData.Discount = parserHelper.GetIntFromJson("discount");
            newData.Description = parserHelper.GetStringFromJson("description");
            newData.Extra = parserHelper.GetIntFromJson("extra");
            newData.Offertype = parserHelper.GetIntFromJson("offertype");
            newData.Order = parserHelper.GetIntFromJson("order");
            newData.Preview = parserHelper.GetStringFromJson("preview");
            newData.Price = parserHelper.GetDictIntFromJson("price");
            newData.SocialPrice = parserHelper.GetDictString_IntFromJson("socialprice");
            newData.Title = parserHelper.GetStringFromJson("title");
            newData.Type = parserHelper.GetStringFromJson("type");
            newData.View = parserHelper.GetStringFromJson("view");

            resultDataSet.Add(newData);
        }

        NGUIDebug.Log("\t\t\tCount: " + resultDataSet.Count);

        // The sort key is the first value in the Price map's enumeration, and an entry with an
        // empty Price makes First throw InvalidOperationException. For prices {3:4} and {3:9}, the
        // offer priced 9 comes first.
        return resultDataSet.OrderByDescending(x => x.Price.Select(q => q.Value).First()).ToList();
    }
}
