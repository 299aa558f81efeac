/*
 * Serializable dictionary of BarterData, keyed by the int id of each barter entry.
 */
using System;

namespace GameDataModel
{
    [Serializable]
    public class BarterDataCollection : SerializableDictionary<int, BarterData>
    {
    }
}
