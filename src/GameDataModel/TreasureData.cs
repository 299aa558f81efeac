/*
 * Holds the treasure sets of one resource by name, with one parsed Treasure per name. Each getter
 * looks up a fixed key and returns null when that key is missing. The main treasure is the one
 * whose key equals the resource ID itself.
 */
using System;
using System.Collections.Generic;
using GameDataModel;
using LitJson;

namespace GameDataModel{
[Serializable]
public class TreasureData{

    public string ID;
    public DictStr_Tr Treasures;


    /// <summary>
    /// Example: for ID "resource_rock" this returns Treasures["resource_rock"] if the parser added
    /// that key.
    /// </summary>
    public Treasure GetMainTreasure()
    {
        if (Treasures.ContainsKey(ID))
            return Treasures[ID];

        return null;
    }
    public Treasure GetGuestTreasure()
    {
        if (Treasures.ContainsKey("guestkick"))
            return Treasures["guestkick"];

        return null;
    }

    public Treasure GetRemoveTreasure()
    {
        if (Treasures.ContainsKey("remove"))
            return Treasures["remove"];

        return null;
    }

    public Treasure GetKickTreasure()
    {
        if (Treasures.ContainsKey("kick"))
            return Treasures["kick"];

        return null;
    }

    public Treasure GetAutoTreasure()
    {
        if (Treasures.ContainsKey("auto"))
            return Treasures["auto"];

        return null;
    }
}

[Serializable]
public class Treasure
{
    /// <summary>
    /// Built from parallel item, count, probability and try arrays, with one ItemData per index.
    /// </summary>
    public List<ItemData> Items;
    /// <summary>
    /// Integer pairs read from the optional randomMaterial object; left empty when that object is
    /// missing.
    /// </summary>
    public DictInt_Int RandomMaterial;
}

[Serializable]
public class ItemData
{
    public int Id;
    public int Count;
    public int Probability;
    public int Try;
}

[Serializable]
public class DictStr_Tr : SerializableDictionary<string, Treasure> { }
}
