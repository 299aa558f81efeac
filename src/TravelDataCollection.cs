/*
 * Serializable dictionary that maps travel sids to TravelData entries.
 */
using System;
using GameDataModel;

[Serializable]
public class TravelDataCollection : SerializableDictionary<int, TravelData> { }
