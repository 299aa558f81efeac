/*
 * Converts the annuity JSON object into a list of AnnuityData, one per key, with no filtering.
 * Enum fields are parsed by name, price is read with the invariant culture, and the bonus maps are
 * read through an AnnuityParserHelper rebuilt for each entry. Any position other than None is
 * recorded together with its id, so that a second entry claiming the same position is reported in
 * the error log. Both entries still end up in the list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using GameDataModel;
using UnityEngine;

public class AnnuityDataParser
{
    public const string FAIR_TYPE = "Fair";
    public const string FAIR_SMILE_TYPE = "Guest";
    public const string BEGIN_TIME = "androidTime";

    private LitJson.JsonData jsonData;

    public AnnuityDataParser(LitJson.JsonData jsonData)
    {
        this.jsonData = jsonData;
    }

    public List<AnnuityData> GetAnnuityList()
    {
        List<AnnuityData> resultDataSet = new List<AnnuityData>();
        AnnuityParserHelper parserHelper = new AnnuityParserHelper(jsonData);

        // Returns null, not an empty list, when the root fails the validity check.
        if (!parserHelper.isDataValid(jsonData))
            return null;

        // Maps each filled position to the id that took it first, and is used only for the
        // duplicate check below.
        Dictionary<AnnuityPos, int> checkTheProperFilling = new Dictionary<AnnuityPos, int>();

        foreach (var key in jsonData.Keys)
        {
            var miniJasonData = jsonData[key];
            parserHelper = new AnnuityParserHelper(miniJasonData);
                
            // price uses InvariantCulture, so "4.99" parses the same under any device locale.
            // discountType is parsed by name from the "discountActive" field, and Enum.Parse
            // throws ArgumentException for a name the enum lacks.
            AnnuityData newData = new AnnuityData()
            {
                id = int.Parse(key),

                position = (AnnuityPos)Enum.Parse(typeof(AnnuityPos), miniJasonData["position"].ToString()),
                title = miniJasonData["title"].ToString(),
                description = miniJasonData["description"].ToString(),
                price = float.Parse(miniJasonData["price"].ToString(), CultureInfo.InvariantCulture),

                bonus = parserHelper.GetDictIntFromJson("bonus"),
                dailyBonus = parserHelper.GetDictIntFromJson("dailyBonus"),

                profit = int.Parse(miniJasonData["profit"].ToString()),
                days = int.Parse(miniJasonData["days"].ToString()),

                discount = int.Parse(miniJasonData["discount"].ToString()),
                discountType = (AnnuityDiscountType)Enum.Parse(typeof(AnnuityDiscountType), miniJasonData["discountActive"].ToString())
            };

            //Check if not exists two shoped annuity actions for one position
            if (newData.position != AnnuityPos.None)
            {
                // A duplicate position only logs an error. The first id stays in the map, and the
                // new entry is still added to the result.
                if (checkTheProperFilling.ContainsKey(newData.position))
                {
                    Debug.LogError("\tНе правильно заполнены аннуитетные платежи в админке\n");
                }
                else
                    checkTheProperFilling.Add(newData.position, newData.id);
            }

            resultDataSet.Add(newData);
        }

        return resultDataSet;
    }

}
