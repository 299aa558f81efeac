/*
 * Serializable dictionary that maps zoner IDs to ZonerData entries.
 */
using System;

namespace GameDataModel
{
    [Serializable]
    public class ZonerDataCollection : SerializableDictionary<int, ZonerData> { }
}
