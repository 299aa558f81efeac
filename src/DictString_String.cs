using System;

/// <summary>
/// String to string map, in a form Unity can serialize.
/// </summary>
[Serializable]
public class DictString_String : SerializableDictionary<string, string>
{
}
