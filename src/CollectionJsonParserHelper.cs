/*
 * Reads the optional "search" block of one collection entry into a list of SearchParameter. It
 * uses parallel arrays "find", "obj" and "text", one parameter per index. If "search" is absent,
 * the result is an empty list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CollectionJsonParserHelper : JsonParserHelper
{
    public CollectionJsonParserHelper(LitJson.JsonData dataToSearch)
    {
        this.dataToSearch = dataToSearch;
    }
    
    public List<GameDataModel.SearchParameter> GetSearchParameters()
    {
        var p = new List<GameDataModel.SearchParameter>();
        var t = new GameDataModel.SearchParameter(-1, -1, string.Empty);
        
        if (dataToSearch.Keys.Contains("search"))
        {
            // The loop count comes from "find" alone, so "obj" and "text" must have at least as
            // many elements at the same indices.
            for (int i = 0; i < dataToSearch["search"]["find"].Count; i++)
            {
                t.condition = int.Parse(dataToSearch["search"]["find"][i].ToString());
                t.target = int.Parse(dataToSearch["search"]["obj"][i].ToString());
                t.additional = dataToSearch["search"]["text"][i].ToString();
                p.Add(t);
                // A fresh instance is made after each Add because the list holds the reference;
                // reusing t would overwrite entries already added.
                t = new GameDataModel.SearchParameter(-1, -1, string.Empty);
            }
        }
        
        t = null;
        return p;
    }
}
