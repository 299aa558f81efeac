/*
 * Serializable dictionary of PlantData keyed by integer plant ID.
 */
using System;

namespace GameDataModel
{
    [Serializable]
    public class PlantDataCollection : SerializableDictionary<int, PlantData> {}
}
