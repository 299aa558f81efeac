/*
 * Serializable map from int keys to DictInt_Int values, giving a two-level int-keyed table.
 */
using System;

[Serializable]
public class DictInt_DictIntInt : SerializableDictionary<int, DictInt_Int>
{
}
