/*
 * Serializable dictionary mapping int keys to lists of int values.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class DictInt_ListInt : SerializableDictionary<int, List<int>>
{
}
