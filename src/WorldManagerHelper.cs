/*
 * Collects unit and zone changes for each island in a pending dictionary, then merges them into
 * WorldManager's data. AddToCurrentChanges records a unit only while the named island is the
 * active scene. AddZoneToCurrentChanges stores a zone under the key "zone" plus its sid.
 * MergeUnitData applies all pending entries and empties the buffer.
 */
using System.Collections.Generic;
using CustomLogger;
using UnityEngine;
using UnityEngine.SceneManagement;

public class WorldManagerHelper {
    /// <summary>
    /// Keyed by island name, then by unit id string. Zone entries share the inner dictionary under
    /// keys that start with "zone".
    /// </summary>
    private readonly Dictionary<string, Dictionary<string, UnitData>> currentUnitChanges =
        new Dictionary<string, Dictionary<string, UnitData>>();

    
    public WorldManagerHelper() {
    }

    #region Data
    
    /// <summary>
    /// Needs every pending island to exist in WorldManager.unitData. An existing unit whose change
    /// has id 0 is logged and removed rather than updated. A new unit with id 0 is skipped.
    /// </summary>
    public void MergeUnitData() {
        foreach (string island in currentUnitChanges.Keys) {
            foreach (KeyValuePair<string, UnitData> change in currentUnitChanges[island]) {
			    
                // Any key containing "zone" is handled as a zone entry, not a unit.
                if (!change.Key.Contains("zone")) {
                    if (WorldManager.instance.unitData[island].ContainsKey(change.Key)) {
                        if (change.Value.id != 0) {
                            WorldManager.instance.unitData[island][change.Key] = change.Value;
                        } else {
                            DebugLogger.Error(this, "[Error]:(unitWithId = 0):" + change.Value.sid, LogColor.magenta);
                            WorldManager.instance.unitData[island].Remove(change.Key);
                        }
					    
                    } else {
                        if (change.Value.id != 0) {
                            WorldManager.instance.unitData[island].Add(change.Key, change.Value);
                            // After the merge, UnitsManager holds the largest id of the units
                            // added, as the id's setter keeps the larger value.
                            UnitsManager.instance.id = change.Value.id;
                        }
                    }
                } else {
                    // Adds the zone sid with its island unless zonesData already has it.
                    if (!WorldManager.instance.zonesData.ContainsKey(change.Value.id)) {
                        WorldManager.instance.zonesData.Add(change.Value.id, island);
                    }
                }
            }
        }
        // Cleared after the loops, so each pending change is applied once.
        currentUnitChanges.Clear();
    }

    /// <summary> Добавляет здания, которые будут добавлены после возвращения на основной остров </summary>
    public void AddToCurrentChanges(string islandName, string id, UnitData uData) {
        // Changes for any island other than the active scene are ignored.
        if (SceneManager.GetActiveScene().name != islandName)
            return;
        if (currentUnitChanges.ContainsKey(islandName)) {
            if (currentUnitChanges[islandName].ContainsKey(id)) {
                // A repeated id overwrites the earlier data, so only the latest change is merged.
                currentUnitChanges[islandName][id] = uData;
            } else {
                currentUnitChanges[islandName].Add(id, uData);
            }
        } else {
            var newIslandDictionary = new Dictionary<string, UnitData> { { id, uData } };
            currentUnitChanges.Add(islandName, newIslandDictionary);
        }
    }

    public void AddZoneToCurrentChanges(int zoneSid, string islandName) {
        UnitData newUnitData = new UnitData();
        // The zone sid goes in the id field, which MergeUnitData uses as the zonesData key.
        newUnitData.id = zoneSid;
        if (currentUnitChanges.ContainsKey(islandName)) {
            // Uses Add, so recording the same zone twice for one island throws.
            currentUnitChanges[islandName].Add("zone" + zoneSid, newUnitData);
        } else {
            Dictionary<string, UnitData> newIslandDictionary = new Dictionary<string, UnitData>();
            newIslandDictionary.Add("zone" + zoneSid, newUnitData);
            currentUnitChanges.Add(islandName, newIslandDictionary);
        }
    }

    #endregion

    
    #region Getters&Setters

    /// <summary> Измененные данные обо всех строениях </summary>
    public Dictionary<string, Dictionary<string, UnitData>> CurrentUnitChanges {
        // Returns the live dictionary, so callers see and can change the pending entries.
        get { return currentUnitChanges; }
    }

    #endregion
}
