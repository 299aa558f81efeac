/*
 * Serializable dictionary of AnimalData, keyed by the int id of each storage entry.
 */
using GameDataModel;
using System;

[Serializable]
public class AnimalDataCollection : SerializableDictionary<int, AnimalData>
{
}
