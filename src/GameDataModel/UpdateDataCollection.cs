/*
 * Serializable dictionary that maps string update IDs to UpdateData entries.
 */
using System;
using GameDataModel;

namespace GameDataModel
{
    [Serializable]
    public class UpdateDataCollection : SerializableDictionary<string, UpdateData>
    {
        
    }
}
