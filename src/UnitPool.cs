using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Units placed on the islands of the scene, by replace id. The islands tell how many units they
/// load; OnUnitsCheck reports the share placed so far, and OnAllUnitsLoad fires once, on the frame
/// after the last one is placed.
/// </summary>
public class UnitPool : MonoBehaviour
{
    public delegate void unitPoolDelegate();
    public delegate void unitsCheckDelegate(float loadPercent);

    public static event unitPoolDelegate OnAllUnitsLoad;
    public static event unitsCheckDelegate OnUnitsCheck;

    private static UnitPool _instance;

    private readonly Dictionary<int, Unit> units = new Dictionary<int, Unit>();
    private int expectedUnitsCount;
    private int loadedUnitsCount;
    private bool isRegistered;
    private bool isAllUnitsLoaded;

    /// <summary>
    /// Created on first use in the scene that loads the units, and gone with that scene.
    /// </summary>
    public static UnitPool Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<UnitPool>();
                if (_instance == null)
                {
                    _instance = new GameObject("UnitPool").AddComponent<UnitPool>();
                }
            }
            return _instance;
        }
    }

    public Dictionary<int, Unit> Units
    {
        get { return units; }
    }

    /// <summary>
    /// Each island adds the number of units it is going to place; zero is allowed.
    /// </summary>
    public void RegistrateLoadUnits(int count)
    {
        expectedUnitsCount += count;
        isRegistered = true;
    }

    public void AddUnit(int replaceId, Unit unit)
    {
        if (units.ContainsKey(replaceId))
        {
            Debug.LogWarning("UnitPool already has a unit with replace id " + replaceId);
        }
        units[replaceId] = unit;

        if (isAllUnitsLoaded)
            return;

        loadedUnitsCount++;
        if (OnUnitsCheck != null && expectedUnitsCount > 0)
        {
            OnUnitsCheck(Mathf.Clamp01((float)loadedUnitsCount / expectedUnitsCount));
        }
    }

    public Unit GetUnitByReplaceID(int replaceId)
    {
        Unit unit;
        units.TryGetValue(replaceId, out unit);
        return unit;
    }

    /// <summary>
    /// Drops every listener of the static events, so the objects of a left scene can be collected.
    /// </summary>
    public static void ResetListeners()
    {
        OnAllUnitsLoad = null;
        OnUnitsCheck = null;
    }

    private void Update()
    {
        if (!isRegistered || isAllUnitsLoaded || loadedUnitsCount < expectedUnitsCount)
            return;

        isAllUnitsLoaded = true;
        RaiseAllUnitsLoad();

        if (UnitsManager.instance != null)
        {
            UnitsManager.instance.InvokedAllUnitsLoad();
        }
    }

    private static void RaiseAllUnitsLoad()
    {
        if (OnAllUnitsLoad != null)
            OnAllUnitsLoad();
    }

    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }
}
