/*
 * Serializable string-to-int map; bank items keep their socialprice values in it.
 */
using System;

[Serializable]
public class DictString_Int : SerializableDictionary<string, int>
{
}
