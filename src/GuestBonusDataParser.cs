/*
 * Collects the enabled "Guests" entries of the storage section into GuestBonusData objects, with
 * the sid taken from each key. It returns them as a new list sorted by their order field.
 */
using GameDataModel;
using LitJson;
using System.Collections.Generic;
using System.Linq;

/// <summary> parser </summary>
public class GuestBonusDataParser
{
    private JsonData guestBonusJsonData;

    public GuestBonusDataParser(JsonData jsonData)
    {
        guestBonusJsonData = jsonData;
    }

    public List<GuestBonusData> GetGuestBonuses()
    {
        List<GuestBonusData> GuestBonusList = new List<GuestBonusData>();

        GuestBonusParserHelper parser = new GuestBonusParserHelper(guestBonusJsonData);
        // An invalid root gives null, not an empty list.
        if (!parser.isDataValid(guestBonusJsonData))
            return null;

        foreach (string key in guestBonusJsonData.Keys)
        {
            JsonData itemData = guestBonusJsonData[key];
            parser = new GuestBonusParserHelper(itemData);
            // Only the exact string "1" counts as enabled; any other value skips the entry.
            bool isEnabled = itemData["enabled"].ToString() == "1";
            bool isType = itemData["type"].ToString() == "Guests";

            if (!isEnabled || !isType) continue;

            GuestBonusData tempGBData = new GuestBonusData();
            tempGBData.Sid = int.Parse(key);
            tempGBData.Outs = parser.GetDictIntFromJson("outs");
            tempGBData.ActionsCount = parser.GetIntFromJson("count");
            tempGBData.Order = parser.GetIntFromJson("order");
            GuestBonusList.Add(tempGBData);
        }

        // OrderBy is a stable sort, so entries with equal order keep the order in which their keys
        // were enumerated.
        return GuestBonusList.OrderBy(x => x.Order).ToList();
    }
}
