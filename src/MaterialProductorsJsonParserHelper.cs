/*
 * Builds a map from each item ID to the storage IDs of entries that produce it, reading the
 * storage, crafting and treasures nodes of one JSON object. LoadMaterialsProductors first
 * refreshes the Plant list in recipes, then walks every storage entry whose visible value is "1",
 * adding its key under each item it yields by a rule chosen from its type. Resource, Animals and
 * Tree use their out or outs keys, Resource also its treasure's kick items; Building uses its
 * craft outputs; Mining and Energy one out; Collection its reward keys; Field every non-currency
 * Plant output.
 */
using System.Collections.Generic;
using UnityEngine;

public class MaterialProductorsJsonParserHelper : JsonParserHelper
{
    /// <summary>
    /// Storage IDs of Plant entries, rebuilt by LoadRecipes at the start of each
    /// LoadMaterialsProductors call and read only by the Field case.
    /// </summary>
    List<int> recipes;

    public MaterialProductorsJsonParserHelper(LitJson.JsonData dataToSearch)
    {
        this.dataToSearch = dataToSearch;
    }

    public Dictionary<int, List<int>> LoadMaterialsProductors()
    {
        Dictionary<int, List<int>> MaterialProductorList = new Dictionary<int, List<int>>();

        // Must run before the loop, because Field entries read recipes.
        LoadRecipes();

        LitJson.JsonData crafting = dataToSearch["crafting"];
        LitJson.JsonData storage = dataToSearch["storage"];
        foreach (string key in storage.Keys)
        {
            // Entries whose visible value is not "1" are skipped, whatever their type.
            if (IsMaterialEnabled(key) == false) continue;
            string type = storage[key]["type"].ToString();
            switch (type)
            {             
                case "Resource":
                case "Animals":                
                case "Tree":
                                        
                    // Resource entries also yield the items listed under the kick entry of the
                    // treasure named by their treasure field.
                    if (type == "Resource")
                    {
                        string resourceTreasure = storage[key]["treasure"].ToString();
                        // Starts as an empty JsonData and is replaced only when the treasure
                        // exists and has a kick entry; a treasure without kick is logged.
                        LitJson.JsonData itemsListData = new LitJson.JsonData();
                        if (dataToSearch["treasures"].Keys.Contains(resourceTreasure))
                        {
                            if (dataToSearch["treasures"][resourceTreasure].Keys.Contains("kick"))
                            {
                                itemsListData = dataToSearch["treasures"][resourceTreasure]["kick"]["item"];
                            }
                            else
                            {
                                Debug.LogError(key + " " + resourceTreasure);
                            }
                        }

                        List<string> itemsList = new List<string>();
                        // The kick item node is either an array of item IDs or an object whose
                        // keys are the item IDs; both become a list of strings.
                        if (itemsListData.IsArray)
                        {
                            for (int i = 0; i < itemsListData.Count; i++)
                            {
                                LitJson.JsonData id = itemsListData[i];
                                itemsList.Add(id.ToString());
                            }
                        }
                        else
                        {
                            itemsList = new List<string>(itemsListData.Keys);
                        }

                        // Item IDs and the storage key are parsed as integers; a producer is
                        // appended even if already listed, so repeated IDs in the source give
                        // repeated entries.
                        foreach (string itemID in itemsList)
                        {
                            if (!MaterialProductorList.ContainsKey(int.Parse(itemID)))
                            {
                                MaterialProductorList.Add(int.Parse(itemID), new List<int>());
                                MaterialProductorList[int.Parse(itemID)].Add(int.Parse(key));
                            }
                            else
                            {
                                MaterialProductorList[int.Parse(itemID)].Add(int.Parse(key));
                            }
                        }
                    }

                    List<string> outInksList;
                    // out takes precedence over outs, and only their keys are used, so an out
                    // object of {"12":1} makes this entry a producer of item 12.
                    if (storage[key].Keys.Contains("out"))
                    {
                        outInksList = new List<string>(storage[key]["out"].Keys);
                    }
                    else if (storage[key].Keys.Contains("outs"))
                    {
                        outInksList = new List<string>(storage[key]["outs"].Keys);
                    }
                    else
                    {
                        // This break leaves the switch, so a Resource without out or outs keeps
                        // the kick items already added.
                        Debug.LogError("Missing [out(s)] in game.json");
                        break;
                    }

                    foreach (string outItemID in outInksList)
                    {
                        if (!MaterialProductorList.ContainsKey(int.Parse(outItemID)))
                        {
                            MaterialProductorList.Add(int.Parse(outItemID), new List<int>());
                            MaterialProductorList[int.Parse(outItemID)].Add(int.Parse(key));
                        }
                        else
                        {
                            MaterialProductorList[int.Parse(outItemID)].Add(int.Parse(key));
                        }
                    }

                    break;
                case "Building":
                    LitJson.JsonData woKeys;
                    // Buildings without devel.craft contribute nothing; continue moves straight to
                    // the next storage key.
                    if (storage[key].Keys.Contains("devel") && storage[key]["devel"].Keys.Contains("craft"))
                    {
                        woKeys = storage[key]["devel"]["craft"];
                    }
                    else continue;

                    // craft is a list of lists of crafting IDs, and each crafting entry's out
                    // value is the produced item, so a building with crafts 5 and 9 whose outs are
                    // 40 and 41 is added under 40 and 41.
                    for (int j = 0; j < woKeys.Count; j++)
                    {
                        for (int m = 0; m < woKeys[j].Count; m++)
                        {
                            string craftId = crafting[woKeys[j][m].ToString()]["out"].ToString();
                            if (!MaterialProductorList.ContainsKey(int.Parse(craftId)))
                            {
                                MaterialProductorList.Add(int.Parse(craftId), new List<int>());
                                MaterialProductorList[int.Parse(craftId)].Add(int.Parse(key));
                            }
                            else
                            {
                                MaterialProductorList[int.Parse(craftId)].Add(int.Parse(key));
                            }
                        }
                    }
                    break;
                case "Mining":
                case "Energy":

                    string outItem;
                    // Mining and Energy read out as a single item ID rather than an object of IDs,
                    // and log when it is missing.
                    if (storage[key].Keys.Contains("out"))
                    {
                        outItem = storage[key]["out"].ToString();
                    }
                    else
                    {
                        Debug.LogError("Missing [out(s)] in game.json");
                        break;
                    }
                    if (!MaterialProductorList.ContainsKey(int.Parse(outItem)))
                    {
                        MaterialProductorList.Add(int.Parse(outItem), new List<int>());
                        MaterialProductorList[int.Parse(outItem)].Add(int.Parse(key));
                    }
                    else
                    {
                        MaterialProductorList[int.Parse(outItem)].Add(int.Parse(key));
                    }
                    break;
                case "Collection":
                    
                    List<string> reqItems = new List<string>();
                    // Collections count as producers of every key in their reward object; without
                    // a reward they add nothing.
                    if (storage[key].Keys.Contains("reward"))
                    {
                        foreach (string level in storage[key]["reward"].Keys)
                        {
                            reqItems.Add(level);
                        }
                    }
                    foreach (string reqItem in reqItems)
                    {
                        if (!MaterialProductorList.ContainsKey(int.Parse(reqItem)))
                        {
                            MaterialProductorList.Add(int.Parse(reqItem), new List<int>());
                            MaterialProductorList[int.Parse(reqItem)].Add(int.Parse(key));
                        }
                        else
                        {
                            MaterialProductorList[int.Parse(reqItem)].Add(int.Parse(key));
                        }
                    }
                    break;
                case "Field":
                    // Each visible Field is added under every non-currency output of every Plant,
                    // so with one Plant whose outs are {"7":1} and Fields 300 and 301, item 7 maps
                    // to [300, 301].
                    foreach (int recipe in recipes)
                    {
                        var recipeItem = recipe.ToString();
                        LitJson.JsonData storageData = dataToSearch["storage"][recipeItem];
                        if (storageData.Keys.Contains("outs"))
                        {
                            LitJson.JsonData outsData = storageData["outs"];
                            foreach (string outItemID in outsData.Keys)
                            {
                                // Stock.IsCurrency filters out currency IDs so they get no Field
                                // producers.
                                if (Stock.IsCurrency(int.Parse(outItemID)) == false)
                                {
                                    if (!MaterialProductorList.ContainsKey(int.Parse(outItemID)))
                                    {
                                        List<int> tmp = new List<int>();
                                        MaterialProductorList.Add(int.Parse(outItemID), tmp);
                                    }
                                    // The only branch that checks for an existing producer, since
                                    // several Plants can share an output and the same Field would
                                    // otherwise be added once per Plant.
                                    if (!MaterialProductorList[int.Parse(outItemID)].Contains(int.Parse(key)))
                                    {
                                        MaterialProductorList[int.Parse(outItemID)].Add(int.Parse(key));
                                    }
                                }
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        return MaterialProductorList;

    }

    /// <summary>
    /// Tests the entry's visible value, true only when it prints as "1".
    /// </summary>
    private bool IsMaterialEnabled(string sid) { // Da li se u storage-u u polju vrednost visible = 1?
        bool enabled = false;
        LitJson.JsonData storageList = dataToSearch["storage"];
        LitJson.JsonData storage = storageList[sid];
        string visibility = storage["visible"].ToString();
        enabled = (visibility == "1") ? true : false;

        return enabled;
    }

    /// <summary>
    /// Collects the keys of every storage entry of type "Plant", regardless of visibility, into a
    /// new recipes list.
    /// </summary>
    private void LoadRecipes()
    {
        LitJson.JsonData storageList = dataToSearch["storage"];
        recipes = new List<int>();
        foreach (string key in storageList.Keys)
        {
            if (storageList[key]["type"].ToString() == "Plant")
            {
                recipes.Add(int.Parse(key));
            }
        }
    }
}
