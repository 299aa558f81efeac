/*
 * Serializable dictionary from string keys to MoneyData, as built by MoneyDataParser.
 */
using System;

namespace GameDataModel
{
    [Serializable]
    public class MoneyDataCollection : SerializableDictionary<string, MoneyData>
    {
    }
}
