using UnityEngine;

/// <summary>
/// The result is object, so callers cast it to the expected type.
/// </summary>
public interface ISaveManager
{

    /// <summary>
    /// Returns save data
    /// </summary>
    object GetSaveData();

}
