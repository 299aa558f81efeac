/*
 * Spawns duck and goose targets at an even pace over a level, reusing freed instances from a pool.
 * Initialization reads the level's duck count, goose count and time and divides the time by the
 * target total to get the delay. It then starts StartSpawn, which picks a kind with SetObjectIndex
 * and spawns it with EasySpawn after each delay; once both counts reach zero, each tick spawns
 * nothing. Instances come back through AddToFreeObjects with their prefab index, kept in a list
 * parallel to the free list. StopSpawner and ContinueSpawner halt and restart the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class DuckShooterSpawner : MonoBehaviour
{   
    [SerializeField]
    private List<DuckShooterDuck> duckShooterObjects;
    /// <summary>
    /// Pooled instances; entry i matches entry i of freeDuckShooterIndexOfObjects, its prefab
    /// index.
    /// </summary>
    public List<DuckShooterDuck> freeDuckShooterObjects;
    private List<int> freeDuckShooterIndexOfObjects;
    /// <summary>
    /// allDuckShooterObject holds every created instance; duckShooterObjectOnScreen is rebuilt by
    /// CheckDuckPosition.
    /// </summary>
    [HideInInspector]
    public List<DuckShooterDuck> allDuckShooterObject, duckShooterObjectOnScreen;

    private int objectIndex;
    private bool isCanSpawn;
    private int ducksCount;
    private int goosesCount;
    private int time;
    private int level;
    /// <summary>
    /// For example, a time of 60 with 8 ducks and 4 geese gives 5 seconds between spawns.
    /// </summary>
    private float timeForDelay;
    
    /// <summary>
    /// The lists are created here, so Initialization and AddToFreeObjects depend on Start having
    /// run first.
    /// </summary>
    void Start()
    {
        freeDuckShooterObjects = new List<DuckShooterDuck>();
        allDuckShooterObject = new List<DuckShooterDuck>();
        freeDuckShooterIndexOfObjects = new List<int>();

    }
    
    public void Initialization(int currentLevel)
    {
        isCanSpawn = true;
        level = currentLevel;
        UpdateSpawner();
        // Started by name so StopSpawner and ContinueSpawner can stop it by the same name.
        StartCoroutine("StartSpawn");
    }
    
    private void UpdateSpawner()
    {
        // ShootableObjects[0] holds the duck settings and [1] the goose settings.
        ducksCount = MiniGameManager.instance.GetMiniGameData.duckShooterData.DuckShooterLevel[level].ShootableObjects[0].Count;
        goosesCount = MiniGameManager.instance.GetMiniGameData.duckShooterData.DuckShooterLevel[level].ShootableObjects[1].Count;
        time = MiniGameManager.instance.GetMiniGameData.duckShooterData.DuckShooterLevel[level].Time;
        timeForDelay = (float)time / (float)(ducksCount + goosesCount);
    }

    /// <summary>
    /// Keeps only instances that are on screen, whose sprite has the fixed colour, and that are not
    /// in the free pool.
    /// </summary>
    public void CheckDuckPosition()
    {
        duckShooterObjectOnScreen = new List<DuckShooterDuck>();
        for (int i = 0; i  < allDuckShooterObject.Count; i++)
        {
            if(allDuckShooterObject[i].IsDuckOnScreen() && allDuckShooterObject[i].spriteRenderer.color == Colors.HexToColor("FFFFFFFFFF") && !freeDuckShooterObjects.Contains(allDuckShooterObject[i]))
            {
                duckShooterObjectOnScreen.Add(allDuckShooterObject[i]);
            }
        }
    }
    
    private int SetObjectIndex()
    {
        // Picks a random prefab. Index 0 is counted as a duck and 1 as a goose; if the picked kind
        // is used up, the other is taken. The index is returned only while targets remain; otherwise -1.
        objectIndex = Random.Range(0, duckShooterObjects.Count);
        // Prefab indices above 1 pass through unchanged.
        switch (objectIndex)
        {
            case 0:
                if (ducksCount <= 0)
                {
                    objectIndex++;
                }
                break;
            case 1:
                if (goosesCount <= 0)
                {
                    objectIndex--;
                }
                break;
        }
        
        if (goosesCount + ducksCount > 0)
        {
            return objectIndex;
        }
        else
        {
            return -1;
        }
    }
    
    /// <summary>
    /// Reuses a free instance with the same prefab index, or else creates a child copy of the
    /// prefab, then counts it against the duck or goose total.
    /// </summary>
    private void EasySpawn(int index)
    {
        if(index < 0)
        {
            return;
        }
        
        DuckShooterDuck poolObject = new DuckShooterDuck();
        int lastObjectIndex = index;
        bool isFind = false;
        
        if (freeDuckShooterObjects.Count != 0)
        {
            for (int i = 0; i < freeDuckShooterObjects.Count; i++)
            {
                if(freeDuckShooterIndexOfObjects[i] == lastObjectIndex)
                {
                    poolObject = freeDuckShooterObjects[i];
                    lastObjectIndex = freeDuckShooterIndexOfObjects[i];
                    freeDuckShooterObjects.Remove(poolObject);
                    // Removing by value drops the first entry equal to lastObjectIndex, which is
                    // entry i because the loop stopped at the first match, so both lists stay
                    // aligned.
                    freeDuckShooterIndexOfObjects.Remove(lastObjectIndex);
                    isFind = true;
                    break;
                }
            }
            if(!isFind)
            {
                // objectIndex is the field last set by SetObjectIndex, the same value StartSpawn
                // passed in as index.
                poolObject = NGUITools.AddChild(gameObject, duckShooterObjects[objectIndex].gameObject).GetComponent<DuckShooterDuck>();
                allDuckShooterObject.Add(poolObject);
            }
        }
        else
        {
            poolObject = NGUITools.AddChild(gameObject, duckShooterObjects[objectIndex].gameObject).GetComponent<DuckShooterDuck>();
            allDuckShooterObject.Add(poolObject);
        }
        
        // Index 0 uses up a duck; any higher index uses up a goose.
        if(lastObjectIndex > 0)
        {
            goosesCount--;
        }
        else
        {
            ducksCount--;
        }
        poolObject.UpdateObject(objectIndex, this, level);
        isFind = false;
        
    }
    
    /// <summary>
    /// Ignores an instance that is already pooled, so each appears at most once with one index.
    /// </summary>
    public void AddToFreeObjects(DuckShooterDuck poolObject, int index)
    {
        if(!freeDuckShooterObjects.Contains(poolObject))
        {
            freeDuckShooterObjects.Add(poolObject);
            freeDuckShooterIndexOfObjects.Add(index);
        }
    }

    public void StopSpawner()
    {
        StopCoroutine("StartSpawn");
    }

    public void ContinueSpawner()
    {
        // Stopping first keeps a single coroutine running; each restart waits a full delay before
        // the next spawn.
        StopCoroutine("StartSpawn");
        StartCoroutine("StartSpawn");
    }

    IEnumerator StartSpawn()
    {
        // The wait is built once, so it uses the delay as it was when the coroutine started.
        WaitForSeconds delay = new WaitForSeconds(timeForDelay);
        // isCanSpawn is not cleared here, so the loop runs until the coroutine is stopped.
        while (isCanSpawn)
        {
            yield return delay;
            EasySpawn(SetObjectIndex());

        }
    }
}
