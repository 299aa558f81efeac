using System;
using UnityEngine;

/// <summary>
/// Refills energy (material 4) by one unit every RESTORE_TIME seconds up to the level's energy
/// limit. The time of the last refill is saved under the user key "energy", so energy that came
/// back while the game was closed is added on load.
/// </summary>
public class EnergyManager : MonoBehaviour, IStartManager, ISaveManager
{
    private const string SAVE_KEY = "energy";

    /// <summary>
    /// Seconds per restored unit; a reminder for 20 missing units is due 20 minutes later.
    /// </summary>
    public const int RESTORE_TIME = 60;

    private static EnergyManager _instance;

    private int lastRestoreTime;
    private int lastEnergy;

    /// <summary>
    /// Finds the scene instance or creates a bare GameObject with one, so this never returns null.
    /// </summary>
    public static EnergyManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<EnergyManager>();
            }
            if (_instance == null)
            {
                _instance = new GameObject("EnergyManager").AddComponent<EnergyManager>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Raised with the change of energy whenever its count in stock changes.
    /// </summary>
    public event Action<int> OnEnergyChanged;

    /// <summary>
    /// Seconds until the next unit comes back; 0 while energy is full.
    /// </summary>
    public int leftTime { get; private set; }

    public void LoadGameData()
    {
        lastRestoreTime = UnixTime.instance.GetNowTime();
        if (SceneGameData.instance.userJsonFile.Keys.Contains(SAVE_KEY) && SceneGameData.instance.userJsonFile[SAVE_KEY] != null)
        {
            try
            {
                lastRestoreTime = int.Parse(SceneGameData.instance.userJsonFile[SAVE_KEY].ToString());
            }
            catch (Exception e)
            {
                Debug.LogWarning("Energy save is not a time, refill starts now. " + e.Message);
            }
        }

        // Energy that came back while away is added on the first tick: during the load, the quests
        // that each change of the stock is reported to have not started yet.
        lastEnergy = Stock.instance.GetMaterialCount(Stock.ENERGY);

        // Removed before adding so a second load in the same scene never doubles the handlers.
        Timer.OnTick -= Restore;
        Timer.OnTick += Restore;
        Stock.UnsubscribeOnUpdate(OnStockUpdate);
        Stock.SubscribeOnUpdate(OnStockUpdate);
    }

    /// <summary>
    /// Adds the units whose time has passed, at most up to the limit. While energy is full the
    /// clock stays at now, so the first unit comes RESTORE_TIME after energy is spent.
    /// </summary>
    private void Restore()
    {
        int now = UnixTime.instance.GetNowTime();
        int energy = Stock.instance.GetMaterialCount(Stock.ENERGY);
        int limit = Stock.instance.energyLimit;

        if (energy >= limit)
        {
            lastRestoreTime = now;
            leftTime = 0;
            return;
        }

        int restored = (now - lastRestoreTime) / RESTORE_TIME;
        if (restored > 0)
        {
            lastRestoreTime += restored * RESTORE_TIME;
            Stock.instance.Add(Stock.ENERGY, Mathf.Min(restored, limit - energy));
            if (Stock.instance.GetMaterialCount(Stock.ENERGY) >= limit)
            {
                lastRestoreTime = now;
                leftTime = 0;
                return;
            }
        }

        leftTime = RESTORE_TIME - (now - lastRestoreTime);
    }

    private void OnStockUpdate()
    {
        int energy = Stock.instance.GetMaterialCount(Stock.ENERGY);
        if (energy == lastEnergy)
        {
            return;
        }

        int delta = energy - lastEnergy;
        lastEnergy = energy;
        if (OnEnergyChanged != null)
        {
            OnEnergyChanged(delta);
        }
    }

    public object GetSaveData()
    {
        return lastRestoreTime;
    }

    private void OnDestroy()
    {
        Timer.OnTick -= Restore;
        Stock.UnsubscribeOnUpdate(OnStockUpdate);
    }
}
