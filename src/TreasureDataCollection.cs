/*
 * Serializable dictionary that maps resource names to TreasureData.
 */
using System;
using GameDataModel;

[Serializable]
public class TreasureDataCollection : SerializableDictionary<string, TreasureData> { }
