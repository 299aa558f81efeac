/*
 * Serializable dictionary that maps zone IDs to ZonesData.
 */
using System;

namespace GameDataModel
{
    [Serializable]
    public class ZonesDataCollection : SerializableDictionary<int, ZonesData>
    {
    }
}
