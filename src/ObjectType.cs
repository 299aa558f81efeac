/// <summary>
/// Storage item types whose names the data parsers compare with the "type" field of an entry.
/// </summary>
public enum ObjectType
{
    Tribute,
    Advertising,
    Lands,
    Walkgolden,
    Zoner
}
