/*
 * Serializable dictionary mapping string keys to arrays of int values.
 */
using System;

[Serializable]
public class DictString_ListInt : SerializableDictionary<string, int[]>
{
}
