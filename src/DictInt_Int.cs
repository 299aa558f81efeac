/*
 * Serializable int-to-int map; the parsers store price, items, outs and reward tables in it.
 */
using System;

[Serializable]
public class DictInt_Int : SerializableDictionary<int, int>
{
}
