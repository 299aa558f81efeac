using System;

/// <summary>
/// Footprints keyed by sid, in a form Unity can serialize.
/// </summary>
[Serializable]
public class AreaDataCollection : SerializableDictionary<int, Area>
{
}
