/*
 * Serializable dictionary that maps walk-golden IDs to their WalkGoldenData entries.
 */
using System;

namespace GameDataModel
{
    [Serializable]
    public class WalkGoldenDataCollection : SerializableDictionary<int, WalkGoldenData> { }
}
