/*
 * Serializable dictionary that maps tribute IDs to TributeData.
 */
using System;
using GameDataModel;

[Serializable]
public class TributeDataCollection : SerializableDictionary<int, TributeData> { }
