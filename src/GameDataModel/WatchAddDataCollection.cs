/*
 * Serializable dictionary that maps advertising entry IDs to WatchAddData.
 */
using System;

namespace GameDataModel
{
    [Serializable]
    public class WatchAddDataCollection : SerializableDictionary<int, WatchAddData> { }
}
