using UnityEngine;

/// <summary>
/// Управляет состоянием одного тумана
/// </summary>
public class ZoneFog : MonoBehaviour
{
    /// <summary>
    /// zoneNum is compared with the opened zone number; zoneSid locates the zoner.
    /// </summary>
    public int zoneNum;
    public int zoneSid;
    private Island island;
    private Zoner zoner;
    private bool opened = false;
    private bool startChecked = false;

    private void OnEnable()
    {
        UnitPool.OnAllUnitsLoad += Init;
    }

    private void OnDisable()
    {
        UnitPool.OnAllUnitsLoad -= Init;
    }

    /// <summary>
    /// Runs once after all units load. If the zone manager has no zoner for zoneSid, the fog
    /// destroys itself.
    /// </summary>
    private void Init()
    {
        UnitPool.OnAllUnitsLoad -= Init;
        island = Island.CurrentIsland;
        var zManager = island.zoneManager;
        zoner = zManager.GetRelatedZoner(zoneSid);
        if (!zoner)
        {
            Debug.LogWarning("not found zoner for fog. (zone id: " + zoneSid + ")");
            Destroy(this.gameObject);
        }
    }

    void Update()
    {
        StartCheck();
    }

    private void StartCheck()
    {
        // Waits until Init has found the island and, when a zoner exists, until its unit info is
        // loaded.
        if (startChecked || !island || (zoner && zoner.UnitInfo == null))
            return;

        // A built zone, or a missing zoner, removes the fog; otherwise the fog waits for its zone
        // to open.
        if (!zoner || zoner.IsBuilded)
        {
            Destroy(this.gameObject);
        }
        else
        {
            island.OnZoneOpen += OnZoneOpen;
        }

        startChecked = true;
    }

    private void OnZoneOpen(int zone)
    {
        if (zoneNum == zone)
        {
            Destroy(this.gameObject);
        }
    }
}
