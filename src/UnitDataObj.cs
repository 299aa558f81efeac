using System;

/// <summary>
/// Base of the per-sid unit settings read from the storage section; ID is the storage key.
/// </summary>
[Serializable]
public class UnitDataObj
{
    public int ID;
}
