/*
 * Builds a CalendarDataCollection keyed by integer ID from a calendar JSON object. Each top-level
 * key becomes one CalendarData, whose fields are read by a CalendarJsonParserHelper bound to that
 * entry. CalendarJsonParserHelper.GetItems supplies the nested "items" map.
 */
using GameDataModel;
using LitJson;
using UnityEngine;

public class CalendarDataParser
{
    private JsonData calendarJsonData;

    public CalendarDataParser(JsonData jsonData)
    {
        this.calendarJsonData = jsonData;
    }

    public CalendarDataCollection GetCalendarData()
    {
        var parsedCalendarData = new CalendarDataCollection();
        CalendarJsonParserHelper parser = new CalendarJsonParserHelper(calendarJsonData);
        // The whole object is validated before any entry is read; a failed check returns null, not
        // an empty collection.
        if (!parser.isDataValid(calendarJsonData))
        {
            return null;
        }

        // No enabled or type filter is applied here, so every key becomes an entry; each key must
        // be an integer string or int.Parse throws.
        foreach (string key in calendarJsonData.Keys)
        {
            JsonData value = calendarJsonData[key];
            parser = new CalendarJsonParserHelper(value);

            var qdata = new CalendarData()
            {
                ID = int.Parse(key),
                Items = parser.GetItems(),
                Reward = parser.GetIntFromJson("reward"),
                Skip = parser.GetIntFromJson("skip"),
                Title = parser.GetStringFromJson("title"),
            };

            parsedCalendarData.Add(int.Parse(key), qdata);
        }

        return parsedCalendarData;
    }
}

public class CalendarJsonParserHelper : JsonParserHelper
{
    public CalendarJsonParserHelper(JsonData dataToSearch)
    {
        this.dataToSearch = dataToSearch;
    }
    
    public DictInt_DictIntInt GetItems()
    {
        DictInt_DictIntInt items = new DictInt_DictIntInt();
        // The helper is bound to the "items" object so that each inner key is looked up relative
        // to it.
        var helper = new CalendarJsonParserHelper(dataToSearch["items"]);
        foreach (string key in dataToSearch["items"].Keys)
        {
            items.Add(int.Parse(key), helper.GetDictIntFromJson(key));
        }
        return items;
    }
}
