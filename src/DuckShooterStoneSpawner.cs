/*
 * Pools slingshot stones and keeps the slingshot loaded. Awake creates the lists and loads the
 * first stone. EasySpawn takes a free stone or makes a copy of the template and hands it to the
 * slingshot through GetStone. The slingshot adds fired stones to shootedSlingshotStones, and
 * Update moves each one that IsReadyToReuse reports as out of the play area into the free list.
 */
using System.Collections.Generic;
using UnityEngine;

public class DuckShooterStoneSpawner : MonoBehaviour {
    
    private const int STONE_FOR_SLING_ID = 613;

    [SerializeField]
    private DuckShooterSlingshot duckShooterSlingshot;
    [SerializeField]
    private DuckShooterStone slingshotStone;
    private List<DuckShooterStone> freeSlingshotStones,
                                   allSlingshotStones;
    /// <summary>
    /// Filled by the slingshot's Release and emptied here as stones leave the play area.
    /// </summary>
    public List<DuckShooterStone> shootedSlingshotStones;

    
    void Awake()
    {
        InitList();
        EasySpawn();
    }

    void InitList()
    {
        freeSlingshotStones = new List<DuckShooterStone>();
        allSlingshotStones = new List<DuckShooterStone>();
        shootedSlingshotStones = new List<DuckShooterStone>();
    }

    void Update()
    {
        for (int i = 0; i < shootedSlingshotStones.Count; i++)
        {
            if (shootedSlingshotStones[i].IsReadyToReuse())
            {
                AddToFreeObjects(shootedSlingshotStones[i]);
                shootedSlingshotStones.Remove(shootedSlingshotStones[i]);
            }
        }
    }

    bool CheckStoneCount()
    {
        // With no stones in stock, this opens the purchase window, pauses, and waits for the next
        // mini game start to spawn again.
        if (Stock.instance.GetMaterialCount(STONE_FOR_SLING_ID) == 0)
        {
            WindowManager.instance.helper.OpenPurchaseWindow(STONE_FOR_SLING_ID, WindowPriority.OverOtherWindows, null);
            MiniGameManager.instance.PauseMiniGame();
            MiniGameManager.instance.OnStartMiniGame += SpawnAfterPurchaseWindow;
            return false;
        }
        return true;
    }

    void SpawnAfterPurchaseWindow()
    {
        // Spawns only if the purchase added stones.
        if(Stock.instance.GetMaterialCount(STONE_FOR_SLING_ID) > 0)
        {
            EasySpawn();
        }
    }

    /// <summary>
    /// Takes a stone from the free list, or else creates a child copy of the template and records
    /// it in allSlingshotStones.
    /// </summary>
    public void EasySpawn()
    {
        DuckShooterStone poolObject = new DuckShooterStone();
        if (freeSlingshotStones.Count != 0)
        {
            for (int i = 0; i < freeSlingshotStones.Count; i++)
            {
                
                poolObject = freeSlingshotStones[i];
                freeSlingshotStones.Remove(poolObject);
                    
            }
        }
        else
        {
            poolObject = NGUITools.AddChild(gameObject, slingshotStone.gameObject).GetComponent<DuckShooterStone>();
            allSlingshotStones.Add(poolObject);
        }
        // GetStone resets the pose; ReuseStone then turns on the collider that a hit or
        // IsReadyToReuse had turned off.
        duckShooterSlingshot.GetStone(poolObject);
        poolObject.ReuseStone();
    }

    public void AddToFreeObjects(DuckShooterStone poolObject)
    {
        freeSlingshotStones.Add(poolObject);
    }

    private void UpdateObject()
    {

    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }
}
