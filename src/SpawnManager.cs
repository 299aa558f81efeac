/*
 * Builds spawners from the enabled entries of GameData's spawner model. Once UnitsManager reports
 * all units loaded, it polls each spawner and places units at random free spots on the scene's
 * islands. trySpawnSids is shared state: TrySpawnUnit adds a sid when its spawn starts, and
 * AddUnitToList or a failed placement removes it. Removing a unit immediately asks its spawner for
 * a replacement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SpawnManager : MonoBehaviour
{
    [SerializeField]
    private List<SpawnerBase> spawners;
    [SerializeField]
    private List<Island> islands;

    private static SpawnManager _instance;
    /// <summary>
    /// Sids whose spawn has started but whose unit has not yet registered through AddUnitToList.
    /// </summary>
    private List<int> trySpawnSids = new List<int>();

    public static SpawnManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<SpawnManager>();
            }
            return _instance;
        }
    }


    public void Awake()
    {
        // Replaces any serialized spawners. Islands are captured once here, so islands created
        // later are never spawn targets.
        spawners = new List<SpawnerBase>();
        islands = FindObjectsOfType<Island>().ToList();
        LoadData();
        // StartSpawn unsubscribes itself, so polling starts only on the first load event.
        UnitsManager.instance.InvokedOnAllUnitsLoad += StartSpawn;
    }

    private void LoadData()
    {
        GameDataModel.SpawnerDataModel spawnerDataModel = GameData.GetModel<GameDataModel.SpawnerDataModel>();

        foreach (GameDataModel.ConcreteSpawnerData item in spawnerDataModel.spawners)
        {
            if (!item.enabled) continue;
            List<int> sidsToSpawn = item.sidsToSpawn;
            bool isCanSpawnEquals = item.isCanSpawnEquals;
            int maxCountToSpawn = item.maxCountToSpawn;
            int startLevel = item.startLevel;
            List<string> worldsToSpawn = item.worldsToSpawn;
            List<int> validQuestsID = item.validQuestsID;
            bool isConsistentSpawner = item.isConsistentSpawner;
            int startSpawnTime = item.startSpawnTime;
            int endSpawnTime = item.endSpawnTime;
            SpawnerBase concreteSpawner = null;

            concreteSpawner = new SpawnerBase(sidsToSpawn, isCanSpawnEquals, maxCountToSpawn, startLevel, worldsToSpawn, validQuestsID, isConsistentSpawner, startSpawnTime, endSpawnTime);

            spawners.Add(concreteSpawner);
        }
    }

    public void StartSpawn()
    {
        CheckSpawnersCall();
        UnitsManager.instance.InvokedOnAllUnitsLoad -= StartSpawn;
    }

    public void AddUnitToList(ISpawnable unit)
    {
        SpawnerBase concreteSpawner = GetSpawnerByUnitSid(unit.GetSid());
        if (concreteSpawner == null) return;
        // Registration ends the in-progress state for this sid, which lets the spawner start
        // further spawns.
        if (trySpawnSids.Contains(unit.GetSid())) trySpawnSids.Remove(unit.GetSid());
        concreteSpawner.AddUnitToList(unit);
    }

    public void RemoveUnitFromList(ISpawnable unit)
    {
        SpawnerBase concreteSpawner = GetSpawnerByUnitSid(unit.GetSid());
        if (concreteSpawner == null) return;
        concreteSpawner.RemoveUnitFromList(unit);
        // The spawner still applies all its limits, so this returns 0 and spawns nothing if it is
        // not allowed.
        TrySpawnUnit(GetSpawnerByUnitSid(unit.GetSid()));
    }

    public void TrySpawnUnit(SpawnerBase spawner)
    {
        // A result of 0 means the spawner currently may not spawn anything.
        int sid = spawner.GetSidToSpawn();
        // trySpawnSids holds sids whose spawn is in progress. While one of the spawner's sids is
        // in progress no other spawn starts, so the spawn counts towards the spawner's cap before
        // its unit registers.
        if (sid == 0 || trySpawnSids.Any(spawner.IsContainsUnit)) return;
        trySpawnSids.Add(sid);
        SpawnUnit(sid);
    }

    void SpawnUnit(int sid)
    {
        StartCoroutine(SpawnUnitCoro(sid));
    }

    void CheckSpawnersCall()
    {
        StopCoroutine("CheckSpawners");
        StartCoroutine(CheckSpawners());
    }

    /// <summary>
    /// Visits spawners 0.1 seconds apart, then waits 1 second; with 3 spawners, one round takes
    /// about 1.3 seconds.
    /// </summary>
    IEnumerator CheckSpawners()
    {
        while (true)
        {
            foreach (var item in spawners)
            {
                yield return new WaitForSeconds(0.1f);
                TrySpawnUnit(item);
            }
            yield return new WaitForSeconds(1);
        }
    }

    IEnumerator SpawnUnitCoro(int sid)
    {
        var rnd = new System.Random();
        // Orders the islands by random keys, so each spawn tries them in a fresh random order.
        var islandsToSpawn = islands.OrderBy(item => rnd.Next()).ToList(); ;
        bool isSpawned = false;
        if (islandsToSpawn != null && islandsToSpawn.Count != 0)
        {
            int sizeX = 1;
            int sizeY = 1;
            for (int i = 0; i < islandsToSpawn.Count;)
            {
                int maxXGrid = islandsToSpawn[i].grid.GetLength(0);
                int maxYGrid = islandsToSpawn[i].grid.GetLength(1);
                // Each island gets one try per grid cell, and each failed try waits a frame. A
                // 100×80 grid can therefore take up to 8000 frames before the next island is
                // tried.
                int trysCount = maxXGrid * maxYGrid;
                while (trysCount > 0)
                {
                    // Unity's integer Random.Range excludes the maximum, so positions keep at
                    // least 10 cells from every grid edge.
                    int randomXPos = UnityEngine.Random.Range(10, maxXGrid - 10);
                    int randomYPos = UnityEngine.Random.Range(10, maxYGrid - 10);
                    if (islandsToSpawn[i].checkPlace(new Vector2(randomXPos, randomYPos), new Vector2(sizeX, sizeY)))
                    {
                        int zoneNumber = islandsToSpawn[i].GetUnitZoneId(new Vector2(randomXPos, randomYPos));
                        // The spot must also lie in a zone that WorldManager has data for.
                        if (WorldManager.instance.zonesData.ContainsKey(zoneNumber))
                        {
                            SpawnUnit(sid, islandsToSpawn[i], new Vector2(randomXPos, randomYPos), new Vector2(sizeX, sizeY));
                            isSpawned = true;
                            yield break;
                        }
                    }
                    yield return null;
                    trysCount--;
                }
                i++;
            }
            if (isSpawned)
                yield break;
        }
        // After all islands fail, the sid is released so a later poll can try again.
        if(!isSpawned) trySpawnSids.Remove(sid);
    }

    private void SpawnUnit(int sid, Island island, Vector2 pos, Vector2 size)
    {
        Debug.Log("Spawn unit " + sid + " to " + pos.ToString());
        UnitsCreator.CreateUnit(sid, pos, unit => OnUnitSpawn(unit, island));
    }

    private void OnUnitSpawn(Unit unit, Island island)
    {
        // Runs once UnitsCreator delivers the unit: it snaps the unit to its grid position on the
        // chosen island, records it with WorldManager and lets the unit initialise as spawned.
        unit.replace.SetToPosition(unit.replace._positionInGrid, island);
        WorldManager.instance.UpdateUnit(island.islandName, unit);
        unit.gameObject.GetComponent<ISpawnable>().SpawnInit();
    }

    SpawnerBase GetSpawnerByUnitSid(int sid)
    {
        // When sid lists overlap, the first spawner in the list owns the sid.
        foreach (var item in spawners)
        {
            if (item.IsContainsUnit(sid))
            {
                return item;
            }
        }

        return null;
    }

    private void OnDestroy()
    {
        // Covers destruction before the load event fires, when StartSpawn has not yet
        // unsubscribed.
        UnitsManager.instance.InvokedOnAllUnitsLoad -= StartSpawn;
    }
}
