/*
 * Holds one spawner's rules and its live units, and chooses the next sid to spawn. GetSidToSpawn
 * returns 0 unless the active scene is listed, the cap is not reached, the user level is high
 * enough, and the quest and time checks pass. It then picks a random listed sid, avoiding sids
 * already alive when equal spawns are not allowed. AddUnitToList and RemoveUnitFromList keep the
 * live count that the cap is measured against.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SpawnerBase
{
    protected List<int> sidsToSpawn;
    /// <summary>
    /// Live units counted against maxCount.
    /// </summary>
    protected List<ISpawnable> spawnedUnits;
    protected bool canSpawnEquals;
    protected int maxCount;
    protected int startSpawnLevel;
    protected List<string> worldsToSpawn;
    protected List<int> validQuestsID;
    protected bool isConsistentSpawner;
    protected int startSpawnTime;
    protected int endSpawnTime;

    /// <summary>
    /// Leaves every field at its default, including null lists.
    /// </summary>
    public SpawnerBase() { }

    public SpawnerBase(List<int> sidsToSpawn, bool canSpawnEquals, int maxCount, int startSpawnLevel, List<string> worldsToSpawn, List<int> validQuestsID, bool isConsistentSpawner, int startSpawnTime, int endSpawnTime)
    {
        spawnedUnits = new List<ISpawnable>();
        this.sidsToSpawn = sidsToSpawn;
        this.canSpawnEquals = canSpawnEquals;
        this.maxCount = maxCount;
        this.startSpawnLevel = startSpawnLevel;
        this.worldsToSpawn = worldsToSpawn;
        this.validQuestsID = validQuestsID;
        this.isConsistentSpawner = isConsistentSpawner;
        this.startSpawnTime = startSpawnTime;
        this.endSpawnTime = endSpawnTime;
    }

    public virtual void AddUnitToList(ISpawnable unit)
    {
        // Units whose sid is not in this spawner's list are ignored.
        if (!sidsToSpawn.Contains(unit.GetSid())) return;
        spawnedUnits.Add(unit);
    }

    public virtual void RemoveUnitFromList(ISpawnable unit)
    {
        if (!spawnedUnits.Contains(unit)) return;
        spawnedUnits.Remove(unit);
    }

    public bool IsContainsUnit(ISpawnable unit)
    {
        return sidsToSpawn.Contains(unit.GetSid());
    }

    public bool IsContainsUnit(int sid)
    {
        return sidsToSpawn.Contains(sid);
    }

    public virtual int GetSidToSpawn()
    {
        if (!worldsToSpawn.Contains(SceneManager.GetActiveScene().name)) return 0;
        if (spawnedUnits.Count >= maxCount || User.instance.userLevel < startSpawnLevel) return 0;
        int returnSid = 0;

        if (!CheckQuests()) return 0;

        if (!CheckTime()) return 0;

        if (!canSpawnEquals)
        {
            // List.Remove drops one occurrence per live unit. With sids [5,7,7] and a live 7, the
            // pool is [5,7], so a sid listed twice can be alive twice.
            if (spawnedUnits.Count >= sidsToSpawn.Count) return 0;
            List<int> sidsToSpawnClone = new List<int>(sidsToSpawn);
            for (int i = 0; i < spawnedUnits.Count; i++)
            {
                sidsToSpawnClone.Remove(spawnedUnits[i].GetSid());
            }
            returnSid = sidsToSpawnClone[Random.Range(0, sidsToSpawnClone.Count)];
        }
        else
        {
            // Repeats are allowed, so a sid can be chosen while copies of it are alive, up to
            // maxCount.
            returnSid = sidsToSpawn[Random.Range(0, sidsToSpawn.Count)];
        }

        return returnSid;
    }

    protected virtual bool CheckTime()
    {
        // A start time of 0 disables the window; otherwise the current time must lie between start
        // and end, both inclusive.
        if (startSpawnTime == 0) return true;
        if (startSpawnTime > UnixTime.instance.GetNowTime() || endSpawnTime < UnixTime.instance.GetNowTime()) return false;
        return true;
    }

    protected virtual bool CheckQuests()
    {
        // A null or empty list sets no quest requirement; otherwise one open quest from the list
        // is enough.
        if (validQuestsID == null) return true;
        if (validQuestsID.Count == 0) return true;
        foreach (var item in validQuestsID)
        {
            if (QuestManager.instance.openQuests.ContainsKey(item)) return true;
        }
        return false;
    }
}
