/*
 * Serializable dictionary that maps string keys to BigsaleData records.
 */
using System;

namespace GameDataModel
{
    [Serializable]
    public class BigsaleDataCollection : SerializableDictionary<string, BigsaleData>
    {
    }
}
