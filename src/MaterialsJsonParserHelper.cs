/*
 * Adds material-specific readers for lucky-bag items and search parameters from the bound JSON
 * entry.
 */
using System.Collections.Generic;
using UnityEngine;
using GameDataModel;

public class MaterialsJsonParserHelper : JsonParserHelper
{
    public MaterialsJsonParserHelper(LitJson.JsonData dataToSearch)
    {
        this.dataToSearch = dataToSearch;
    }

    public List<DictInt_Int> GetItems()
    {
        List<DictInt_Int> itemsDictList = new List<DictInt_Int>();
        // items is an array of objects; each object becomes one dictionary with keys and values
        // parsed as integers, so [{"6":2}] yields one dictionary {6:2}.
        for (int i = 0; i < dataToSearch["items"].Count; i++)
        {
            DictInt_Int itemDict = new DictInt_Int();
            foreach (string key in dataToSearch["items"][i].Keys)
            {
                itemDict.Add(int.Parse(key), int.Parse(dataToSearch["items"][i][key].ToString()));
            }
            itemsDictList.Add(itemDict);
        }
        return itemsDictList;
    }

    public List<SearchParameter> GetSearchParameters()
    {
        List<SearchParameter> searchParams = new List<SearchParameter>();
        SearchParameter parameter = new SearchParameter(-1, -1, string.Empty);
        if (dataToSearch.Keys.Contains("search"))
        {
            // find, obj and text are parallel arrays read at the same index, with find setting the
            // count, so obj and text must be at least as long.
            for (int i = 0; i < dataToSearch["search"]["find"].Count; i++)
            {
                parameter.condition = int.Parse(dataToSearch["search"]["find"][i].ToString());
                parameter.target = int.Parse(dataToSearch["search"]["obj"][i].ToString());
                parameter.additional = dataToSearch["search"]["text"][i].ToString();

                searchParams.Add(parameter);
                // A new instance per entry, because the list holds references and reusing one
                // object would make every entry the same.
                parameter = new SearchParameter(-1, -1, string.Empty);
            }
        }

        parameter = null;
        return searchParams;
    }
}
